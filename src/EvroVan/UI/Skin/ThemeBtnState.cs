/*
 * Theme button states: use, in use, buy or get, numbered 0 to 3.
 */
namespace EvroVan.UI.Skin
{
    public enum ThemeBtnState
    {
        Use, Using, Buy, Get
    }
}
