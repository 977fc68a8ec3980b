// Stand-in for the ModernUI WPF control library: the helpers of the controls, kept internal. They
// also give the namespaces the project imports (FirstFloor.ModernUI.Windows and .Dialogs) a type.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace FirstFloor.ModernUI.Windows
{
    /// <summary>Turns a page Uri (e.g. "/Pages/X.xaml") into the page object.</summary>
    internal static class ContentLoader
    {
        /// <summary>
        /// Loads the xaml resource of the running application. A page that cannot be loaded is
        /// shown as a text block holding the reason, so the host still displays something.
        /// </summary>
        internal static object Load(Uri source)
        {
            if (source == null)
            {
                return null;
            }
            try
            {
                return Application.LoadComponent(source);
            }
            catch (Exception ex)
            {
                return new TextBlock { Text = source.OriginalString + ": " + ex.Message, TextWrapping = TextWrapping.Wrap };
            }
        }
    }

    /// <summary>The pages of one frame or tab, one per Uri, loaded when first shown and kept.</summary>
    internal sealed class PageCache
    {
        private readonly Dictionary<Uri, object> pages = new Dictionary<Uri, object>();

        /// <summary>
        /// Shows the page of the host's source once the current dispatcher work (e.g. the
        /// constructor of the page that set the source) is done. The source is read then, so of
        /// several quick changes only the last is loaded; no source shows nothing.
        /// </summary>
        internal void ShowLater(DependencyObject host, Func<Uri> source, Action<object> show)
        {
            host.Dispatcher.BeginInvoke(new Action(() =>
            {
                Uri uri = source();
                if (uri != null && !pages.ContainsKey(uri))
                {
                    pages[uri] = ContentLoader.Load(uri);
                }
                show(uri == null ? null : pages[uri]);
            }));
        }
    }
}

namespace FirstFloor.ModernUI.Windows.Dialogs
{
    /// <summary>The captions of the built-in dialog buttons.</summary>
    internal static class DialogButtonCaptions
    {
        public const string Ok = "OK";
        public const string Cancel = "Cancel";
        public const string Close = "Close";
    }
}
