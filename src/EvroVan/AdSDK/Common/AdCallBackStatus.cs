/*
 * Status codes for ad callbacks, with fixed integer values from 0 to 3.
 */
namespace EvroVan.AdSDK.Common
{
    public enum AdCallBackStatus
    {
        Normal = 0, // 正常
        Success = 1, // 成功,
        Fail = 2, // 失败
        Skip = 3, // 跳过
    }
}
