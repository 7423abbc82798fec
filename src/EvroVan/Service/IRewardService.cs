/*
 * Reward configs looked up by id; an unknown id gives null.
 */
using EvroVan.Model;

namespace EvroVan.Service
{
    public interface IRewardService
    {
        Reward Get(int id);
    }
}
