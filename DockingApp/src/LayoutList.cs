namespace DockingApp
{
    public static class LayoutList
    {
        /// <summary>The Maps key from the program's registry value GoogleMapsKey; empty when unset.</summary>
        public static string GetGoogleKey()
        {
            return new Common.Common_Function().getRegistryValue("GoogleMapsKey") as string ?? string.Empty;
        }
    }
}
