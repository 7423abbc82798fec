/*
 * Stopwatch-style logger for debug builds. Each instance remembers when it was created and when it
 * last logged, and prints the elapsed milliseconds with its tag. A step that reaches the threshold
 * is logged as a warning. Log measures from the previous log and LogFromInit measures from
 * construction; both reset the previous-log time. In non-debug builds nothing is printed and -1 is
 * returned.
 */
using System;
using UnityEngine;

namespace Elvinex.Util
{
    public class LogTimeUtil
    {
        /// <summary>
        /// Read once at type initialization, so every instance shares the same on/off state.
        /// </summary>
        private static readonly bool Work = Debug.isDebugBuild;
        public static readonly LogTimeUtil Global = new LogTimeUtil("Global", 300);

        private readonly string tag;
        private readonly long warningUsedMillisecond;
        private readonly DateTime initDateTime;

        private DateTime preDateTime;

        public LogTimeUtil(string tag, long warningUsedMillisecond)
        {
            this.tag = tag;
            this.warningUsedMillisecond = warningUsedMillisecond;
            initDateTime = DateTime.Now;
            preDateTime = initDateTime;

            // Measures from initDateTime, which was just set, so the init line reports roughly
            // zero milliseconds.
            this.Log("init");
        }

        /// <summary>
        /// 打印
        /// </summary>
        /// <param name="message">上下文的标识信息</param>
        /// <returns>返回自上一次调用在这个调用这段代码之间的时间。如果 Work = false, 返回 -1 表示 没开启 </returns>
        public long Log(string message)
        {
            return RealLog(message, preDateTime);
        }

        public long LogFromInit()
        {
            return RealLog("from init, total cost", initDateTime);
        }

        private long RealLog(string message, DateTime usedStartDateTime)
        {
            if (!Work)
            {
                return -1;
            }

            var dateTime = DateTime.Now;
            var usedMillisecond = (long) (dateTime - usedStartDateTime).TotalMilliseconds;

            var log = string.Format("[LogTimeUtil] [{0}] now:{1}, used millisecond:{2}, [[{3}]]", tag, dateTime, usedMillisecond, message);
            // Example: with a threshold of 300, a step of 320 ms is logged as a warning and a step
            // of 299 ms as a normal log.
            if (usedMillisecond >= warningUsedMillisecond)
            {
                Debug.LogWarning(log);
            }
            else
            {
                Debug.Log(log);
            }

            // Also updated by LogFromInit, so the next Log measures from this point.
            preDateTime = dateTime;
            return usedMillisecond;
        }
    }
}
