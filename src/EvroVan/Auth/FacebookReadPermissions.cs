/*
 * Facebook read permissions that login can request; TestFacebook asks for both.
 */
namespace EvroVan.Auth
{
    public enum FacebookReadPermissions
    {
        public_profile = 0,
        email = 1
    }
}
