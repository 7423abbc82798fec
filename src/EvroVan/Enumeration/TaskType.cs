/*
 * Task period, daily or weekly, numbered from 1 so zero names neither.
 */
namespace EvroVan.Enumeration
{
    public enum TaskType
    {
        Daily = 1,
        Weekly = 2
    }
}
