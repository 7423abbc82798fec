/*
 * All song design entries in a dictionary keyed by an int id.
 */
using System.Collections.Generic;
using EvroVan.Model;

namespace EvroVan.Service
{
    public interface ISongDesignService
    {
        Dictionary<int, SongDesign> MapAll();
    }
}
