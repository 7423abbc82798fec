/*
 * Declares UnityEvent subclasses; BoughtSongEvent passes one int to its listeners, the others pass
 * nothing.
 */
using UnityEngine.Events;
namespace EvroVan.UI.Home
{
    public class BoughtSongEvent : UnityEvent<int>
    {
    }
    public class CoinNotEnoughEvent : UnityEvent
    {
    }

    public class LifeNotEnoughEvent : UnityEvent
    {
    }
    public class CatFoodNotEnoughEvent : UnityEvent
    {
    }
}
