namespace DockingApp.Resources
{
    /// <summary>
    /// Gives WPF an instance of the generated <see cref="Resources"/> class, whose constructor is
    /// internal. App.xaml's ObjectDataProvider "Resources" calls <see cref="GetResourceInstance"/>;
    /// bindings with that provider as Source read the string properties (e.g. "strClose").
    /// After Resources.Culture changes, calling Refresh() on that provider updates those bindings.
    /// </summary>
    public class ResourcesProvider
    {
        public Resources GetResourceInstance()
        {
            return new Resources();
        }
    }
}
