/*
 * Holds the window name "GetPower" in an assignable static string field.
 */
namespace EvroVan.Manager {
    public static class WindowEnum {
        public static string getPower = "GetPower";
    }
}
