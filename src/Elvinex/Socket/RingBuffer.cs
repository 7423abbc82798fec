/*
 * Stores bytes in a fixed-size circular array, so received data can be appended at one end and
 * consumed from the other without shifting anything. WriteBuffer appends at bufferEnd, while
 * ReadBuffer and Skip consume from bufferStart. GetRange copies bytes at an offset without
 * consuming them, which lets a caller peek at a header before deciding to read. DataLength counts
 * unread bytes and is the only record of fullness, since bufferStart equals bufferEnd both when
 * the buffer is empty and when it is full.
 */
using System;
using System.Text;
using UnityEngine;

namespace Elvinex.Socket
{
    public class RingBuffer
    {
        /// <summary>
        /// The backing store; its capacity is fixed at construction and bounds DataLength.
        /// </summary>
        private readonly byte[] buffer;
        int bufferStart;
        int bufferEnd;

        public RingBuffer(int bufferSize)
        {
            buffer = new byte[bufferSize];
            bufferStart = 0;
            bufferEnd = 0;
            DataLength = 0;
        }

        public int DataLength { get; private set; }
        public int LeftLength { get { return buffer.Length - DataLength; } }

        /// <summary>
        /// A write is ignored when length is zero. It is dropped whole, with an error log, when
        /// free space is short, so a partial write never happens.
        /// </summary>
        public void WriteBuffer(byte[] data, int dataIndex, int length)
        {
            if (dataIndex < 0 || dataIndex >= length || length == 0)
            {
                return;
            }

            if (LeftLength < length)
            {
                Debug.LogError("Buffer left size isn't enough");
                return;
            }

            // When the write reaches or passes the array end it splits. For example, capacity 8,
            // bufferEnd 6 and length 4 copy 2 bytes into slots 6–7 and 2 into slots 0–1, leaving
            // bufferEnd at 2.
            var bufferLeftLength = buffer.Length - bufferEnd;
            if (length < bufferLeftLength)
            {
                Array.Copy(data, dataIndex, buffer, bufferEnd, length);
                bufferEnd = bufferEnd + length;
            }
            else
            {
                var copyRightLength = length - bufferLeftLength;
                Array.Copy(data, dataIndex, buffer, bufferEnd, bufferLeftLength);
                Array.Copy(data, dataIndex + bufferLeftLength, buffer, 0, copyRightLength);
                bufferEnd = copyRightLength;
            }
            DataLength += length;
        }

        /// <summary>
        /// Discards up to length unread bytes without copying them; asking for more than is stored
        /// discards only what is there.
        /// </summary>
        public void Skip(int length)
        {
            var remain = Math.Min(length, DataLength);
            bufferStart += remain;
            if (bufferStart > buffer.Length)
            {
                bufferStart -= buffer.Length;
            }
            DataLength -= remain;
        }

        /// <summary>
        /// Copies min(length, DataLength) bytes into data starting at dataIndex and consumes them,
        /// so the destination needs that much room. With nothing stored it returns without touching
        /// data.
        /// </summary>
        public void ReadBuffer(byte[] data, int dataIndex, int length)
        {
            var remain = Math.Min(length, DataLength);
            if (remain == 0)
            {
                return;
            }
            var bufferLeftLength = buffer.Length - bufferStart;
            if (remain < bufferLeftLength)
            {
                Array.Copy(buffer, bufferStart, data, dataIndex, remain);
                bufferStart += remain;
            }
            else
            {
                var copyRightLength = remain - bufferLeftLength;
                Array.Copy(buffer, bufferStart, data, dataIndex, bufferLeftLength);
                Array.Copy(buffer, 0, data, dataIndex + bufferLeftLength, copyRightLength);
                bufferStart = copyRightLength;
            }

            DataLength -= remain;
        }

        /// <summary>
        /// Returns a new array of up to length bytes starting index bytes past the read position,
        /// leaving the buffer unchanged. The result is shorter than length when fewer bytes are
        /// stored, and empty when none are.
        /// </summary>
        public byte[] GetRange(int index, int length)
        {
            var remain = Math.Min(length, DataLength - index);
            if (remain == 0)
            {
                return new byte[0];
            }

            var data = new byte[remain];
            if (bufferStart + index < buffer.Length)
            {
                var copySourceIndex = bufferStart + index;
                var bufferLeftLength = buffer.Length - copySourceIndex;
                if (remain < bufferLeftLength)
                {
                    Array.Copy(buffer, copySourceIndex, data, 0, remain);
                }
                else
                {
                    var copyRightLength = remain - bufferLeftLength;
                    Array.Copy(buffer, copySourceIndex, data, 0, bufferLeftLength);
                    Array.Copy(buffer, 0, data, bufferLeftLength, copyRightLength);
                }
            }
            else
            {
                var copySourceIndex = (bufferStart + index) % buffer.Length;
                Array.Copy(buffer, copySourceIndex, data, 0, remain);
            }

            return data;
        }

        string ByteToString(byte[] data)
        {
            var sb = new StringBuilder();
            foreach (var b in data)
            {
                sb.Append(b);
            }
            return sb.ToString();
        }
    }
}
