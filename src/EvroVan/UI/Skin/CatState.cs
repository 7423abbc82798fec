/*
 * Cat button states in the skin screen, numbered 0 to 3 in order.
 */
namespace EvroVan.UI.Skin
{
    public enum CatState
    {
        Use, Using, Progress, NoPiece
    }
}
