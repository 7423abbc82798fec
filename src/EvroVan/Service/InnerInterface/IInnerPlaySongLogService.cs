/*
 * Adds a query for play logs created after a timestamp with at least a given number of stars.
 */
using System.Collections.Generic;
using EvroVan.Model;

namespace EvroVan.Service.InnerInterface
{
    public interface IInnerPlaySongLogService : IPlaySongLogService
    {
        List<PlaySongLog> ListPlaySongLogGtCreateTimestampGteStar(
            long createTimestamp, int star);
    }
}
