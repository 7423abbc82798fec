/*
 * Lists four build platforms as fixed instances that expose their name string through Value. The
 * private constructor keeps the set closed to these four.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace EvroVan.Enumeration {
    public class Platform {
        private readonly string platform;
        private Platform(string platform) {
            this.platform = platform;
        }

        public string Value => platform;

        public static readonly Platform Windows = new Platform("Windows");
        public static readonly Platform OSX = new Platform("OSX");
        public static readonly Platform Android = new Platform("Android");
        public static readonly Platform iOS = new Platform("iOS");
    }
}
