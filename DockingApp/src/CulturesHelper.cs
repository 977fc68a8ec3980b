using System.Globalization;
using System.Threading;

namespace DockingApp
{
    public static class CulturesHelper
    {
        /// <summary>Switches the language of the Resources strings read from now on.</summary>
        public static void ChangeCulture(CultureInfo culture)
        {
            Thread.CurrentThread.CurrentUICulture = culture;
            DockingApp.Resources.Resources.Culture = culture;
        }
    }
}
