/*
 * Coin, fish and cup totals granted to the local user at settlement.
 */
namespace EvroVan.Service.Impl
{
    /// <summary>
    /// 结算的数据
    /// </summary>
    public class PkSettlementData
    {
        public int coin;
        public int fish;
        public int cup;
    }
}
