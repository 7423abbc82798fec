/*
 * Player rank titles from Primary to Master, numbered 0 to 3 by declaration order.
 */
namespace EvroVan.Model
{
    public enum Title
    {
        Primary,
        Intermediate,
        Senior,
        Master
    }
}
