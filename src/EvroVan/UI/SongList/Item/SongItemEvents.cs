/*
 * Event types for a song list row's buttons: a play click carries an int, and favorite and buy
 * clicks carry an int and a SongItemRender.
 */
using DG.Tweening;
using Elvinex.UI.List;
using EvroVan.Common.Event;
using EvroVan.Manager;
using EvroVan.ThirdPart;
using EvroVan.VO;
using UnityEngine;
using UnityEngine.UI;

namespace EvroVan.UI.SongList.Item
{
    public class PlayBtnClickEvent : UnityEngine.Events.UnityEvent<int>
    {
    }

    public class FavoriteBtnClickEvent : UnityEngine.Events.UnityEvent<int, SongItemRender>
    {
    }

    public class BuyBtnClickEvent : UnityEngine.Events.UnityEvent<int, SongItemRender>
    {
    }
}
