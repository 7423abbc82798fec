/*
 * Names the three deployment environments the client can target.
 */
namespace EvroVan.Common
{
    public enum EnvironmentEnum
    {
        Dev, // 开发环境
        Test,// 测试环境
        Prod // 生产环境
    }
}
