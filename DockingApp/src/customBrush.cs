using System.Windows.Media;

namespace DockingApp
{
    public static class customBrush
    {
        /// <summary>Text and icon colour of error messages.</summary>
        public static Brush ErrorRedBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#FFBF1D2E"));

        static customBrush()
        {
            // Frozen, so that any thread's controls can use it.
            ErrorRedBrush.Freeze();
        }
    }
}
