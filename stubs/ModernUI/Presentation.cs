// Stand-in for the ModernUI WPF control library: the link model shown by ModernTab.
// The colour, cursor and enabled values are kept as the strings/flags the callers set; ModernTab
// binds its link items to them.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace FirstFloor.ModernUI.Presentation
{
    /// <summary>An object with a display name that tells bindings when a property changes.</summary>
    public class Displayable : INotifyPropertyChanged
    {
        private string displayName;

        public event PropertyChangedEventHandler PropertyChanged;

        public string DisplayName
        {
            get => displayName;
            set => Set(ref displayName, value);
        }

        protected void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(field, value))
            {
                return;
            }
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>One entry of a ModernTab: a name and the page it opens.</summary>
    public class Link : Displayable
    {
        private Uri source;
        private bool isEnabled = true;
        private string displayNameColor;
        private string tabSelectColor;
        private string tabBackGround;
        private string tabBorderBrush;
        private string tabCursor;

        public Uri Source { get => source; set => Set(ref source, value); }
        public bool IsEnabled { get => isEnabled; set => Set(ref isEnabled, value); }

        /// <summary>Text colour of the name, e.g. "Black" or "#ceced2".</summary>
        public string DisplayNameColor { get => displayNameColor; set => Set(ref displayNameColor, value); }

        /// <summary>Background of the entry while it is the selected one ("" for none).</summary>
        public string TabSelectColor { get => tabSelectColor; set => Set(ref tabSelectColor, value); }

        public string TabBackGround { get => tabBackGround; set => Set(ref tabBackGround, value); }
        public string TabBorderBrush { get => tabBorderBrush; set => Set(ref tabBorderBrush, value); }

        /// <summary>Cursor name over the entry, e.g. "Arrow" or "Hand".</summary>
        public string TabCursor { get => tabCursor; set => Set(ref tabCursor, value); }
    }

    public class LinkCollection : ObservableCollection<Link>
    {
    }
}
