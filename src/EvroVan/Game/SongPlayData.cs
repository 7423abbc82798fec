/*
 * Holds a song read from JSON: sections, each with a speed in milliseconds per slot, one key type
 * per slot, and per-instrument note strings indexed by the same slot. Helpers turn a section and
 * key position into overall progress counts and find the fastest section.
 */
using System.Collections.Generic;
using EvroVan.Enumeration;

namespace EvroVan.Game {
    /// <summary>
    /// json文件转换后的数据格式
    /// </summary>
    public class SongPlayData {
        public List<SongSection> sections { get; set; }

        /// <summary>
        /// Counts every slot in the sections before the last, plus the last section up to its last
        /// non-None slot. Example: three 16-slot sections whose last key is at index 11 give 32 +
        /// 12 = 44. A last section that is all None adds nothing.
        /// </summary>
        public int getTotalKeyCount() {
            int totalCount = 0;
            for (int i = 0; i < sections.Count - 1; i++) {
                totalCount += sections[i].keys.Count;
            }
            SongSection lastSection = sections[sections.Count - 1];
            for (int i = lastSection.keys.Count - 1; i >= 0; i--) {
                if (lastSection.keys[i] != (int) KeyType.None) {
                    totalCount += i + 1;
                    break;
                }
            }

            return totalCount;
        }

        /// <summary>
        /// Flattens a section and key into one index. Example: 16-slot sections, section 2 key 3
        /// gives 35.
        /// </summary>
        public int getTotalProgressIndex(int sectionIndex, int keyIndex) {
            int totalProgressIndex = 0;
            for (int i = 0; i < sectionIndex; i++) {
                totalProgressIndex += sections[i].keys.Count;
            }
            totalProgressIndex += keyIndex;
            return totalProgressIndex;
        }

        /// <summary>
        /// The lowest speed value is the shortest interval, which is the fastest section. Returns
        /// 10000 when there are no sections or none is lower.
        /// </summary>
        public float getMaxSpeed() {
            float fastest = 10000;
            foreach (var section in sections) {
                if (section.speed < fastest) {
                    fastest = section.speed;
                }
            }
            return fastest;
        }
    }

    /// <summary>
    /// 每一段song数据
    /// </summary>
    public class SongSection {
        public int speed { get; set; }
        public List<int> keys { get; set; }
        public List<Instrument> instruments { get; set; }
    }

    /// <summary>
    /// 乐器数据
    /// </summary>
    public class Instrument {
        public InstrumentType type { get; set; }
        public List<string> notes { get; set; }
    }
}
