/*
 * View record for a cat, split into two parts. The first is static data: id, name, preview sprite,
 * local and remote paths, trigger star, level and favor caps, and chance and story texts with
 * their display variants. The second is the player's state: level, current favor, favor needed for
 * the next level, addition, and owned and in-use flags. All members are auto-properties, which
 * Newtonsoft.Json reads as public properties; Unity's own serializer handles fields only, so it
 * does not store these values.
 */
using UnityEngine;

namespace EvroVan.VO {
    [System.Serializable]
    public class CatVo {
        public int id {
            set;
            get;
        }

        public string name {
            set;
            get;
        }

        public Sprite previewImage {
            set;
            get;
        }

        public string localPath {
            set;
            get;
        }

        public string remotePath {
            set;
            get;
        }

        public int triggerStar {
            set;
            get;
        }

        public int maxLevel {
            set;
            get;
        }

        public int maxFavor {
            set;
            get;
        }

        public string chanceDescription {
            set;
            get;
        }

        public string backgroundStory {
            set;
            get;
        }

        // next level need favor
        public int levelUpNeed {
            set;
            get;
        }

        public int level {
            set;
            get;
        }

        public int favor {
            set;
            get;
        }

        public int addition {
            set;
            get;
        }

        public bool isOwn {
            set;
            get;
        }

        public bool isUsing {
            set;
            get;
        }

        public string showName {
            set;
            get;
        }

        public string showChanceDescription {
            set;
            get;
        }

        public string showBackgroundStory {
            set;
            get;
        }
    }
}
