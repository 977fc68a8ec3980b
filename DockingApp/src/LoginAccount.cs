/*
 * Holds two mutable static strings, preset to an administrator account and level.
 */
namespace DockingApp
{
    public static class LoginAccount
    {
        public static string account = "admin";
        public static string level = "Administrator";
    }
        
}
