/*
 * Holds the sprites, background and preview for each play theme, set in the Inspector. A theme is
 * found by id through a static instance set in Awake.
 */
using System.Collections.Generic;
using UnityEngine;

namespace EvroVan.Manager
{
    [System.Serializable]
    public class ThemeResource
    {
        public Sprite NodeLongBody;
        public Sprite NodeLongHead;
        public Sprite NodeLongTail;
        public Sprite NodeSingle;
        public GameObject PlayBackground;
        public Sprite PreviewImage;
        public int id;
        public string name;
    }

    public class ThemeManager : MonoBehaviour
    {
        public static ThemeManager instance;
        public List<ThemeResource> themes;

        private void Awake()
        {
            instance = this;
        }

        public static ThemeResource getThemeByID(int id)
        {
            foreach (var theme in instance.themes)
                if (theme.id == id)
                    return theme;
            // An unknown id falls back to the first theme, so the list must not be empty.
            return instance.themes[0];
        }
    }
}
