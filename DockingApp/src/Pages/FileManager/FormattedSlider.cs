using System;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace DockingApp.Pages.FileManager
{
    /// <summary>
    /// Slider whose automatic tooltip (AutoToolTipPlacement) shows AutoToolTipFormat instead of
    /// the bare value. The format is passed to string.Format with the value as {0}; a text without
    /// placeholders, as MediaCabinetContent sets ("mm:ss"), is shown as it is.
    /// </summary>
    public class FormattedSlider : Slider
    {
        /// <summary>
        /// Slider keeps its auto tooltip in this private field; it exists once a thumb drag has
        /// started.
        /// </summary>
        private static readonly FieldInfo autoToolTipField =
            typeof(Slider).GetField("_autoToolTip", BindingFlags.NonPublic | BindingFlags.Instance);

        private string autoToolTipFormat;

        public string AutoToolTipFormat
        {
            get { return autoToolTipFormat; }
            set
            {
                autoToolTipFormat = value;
                FormatAutoToolTipContent();
            }
        }

        protected override void OnThumbDragStarted(DragStartedEventArgs e)
        {
            base.OnThumbDragStarted(e);
            FormatAutoToolTipContent();
        }

        protected override void OnThumbDragDelta(DragDeltaEventArgs e)
        {
            base.OnThumbDragDelta(e);
            FormatAutoToolTipContent();
        }

        private void FormatAutoToolTipContent()
        {
            if (string.IsNullOrEmpty(autoToolTipFormat))
                return;

            ToolTip toolTip = autoToolTipField?.GetValue(this) as ToolTip;
            if (toolTip == null)
                return;

            try
            {
                toolTip.Content = string.Format(autoToolTipFormat, Value);
            }
            catch (FormatException)
            {
                toolTip.Content = autoToolTipFormat;
            }
        }
    }
}
