/*
 * Where a resource is loaded from, a local file or the app package; LocalStorage is the default.
 */
namespace EvroVan.Enumeration.Resource
{
    public enum LoadResourcePositionEnum
    {
        LocalStorage, // 从本地文件
        Package,      // 从程序包

    }
}
