/*
 * Static events raised when backed-up player data changes. The typed events pass the new data,
 * while onUserCatsChange and onSongListChange pass nothing, so their listeners must fetch current
 * data themselves.
 */
using System.Collections.Generic;
using EvroVan.Model;
using UnityEngine.Events;

namespace EvroVan.Common.Event
{
    public class BackupEvent
    {
        public static readonly BackupDataChange<User> onUserChange = new BackupDataChange<User>();
        public static readonly BackupDataChange<Coin> onCoinChange = new BackupDataChange<Coin>();
        public static readonly BackupDataChange<CheckIn> onCheckInChange = new BackupDataChange<CheckIn>();
        public static readonly BackupDataChangeNotify onUserCatsChange = new BackupDataChangeNotify();
        public static readonly BackupDataChange<List<ItemOwn>> onItemOwnListChange = new BackupDataChange<List<ItemOwn>>();
        public static readonly BackupDataChangeNotify onSongListChange = new BackupDataChangeNotify();

       
    }

    /// <summary>
    /// Gives each data type its own concrete UnityEvent subclass.
    /// </summary>
    public class BackupDataChange<T> : UnityEvent<T>
    {
    }

    public class BackupDataChangeNotify : UnityEvent
    {
    }
}
