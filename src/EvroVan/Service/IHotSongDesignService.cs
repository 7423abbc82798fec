/*
 * Hot songs in their configured order, ascending or descending.
 */
using System.Collections.Generic;
using EvroVan.Model;

namespace EvroVan.Service
{
    public interface IHotSongDesignService
    {
        List<Song> ListHotSong(bool isAsc);
    }
}
