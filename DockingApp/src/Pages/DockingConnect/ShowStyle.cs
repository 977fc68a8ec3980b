/*
 * Defines a two-member enumeration with no explicit values.
 */
namespace DockingApp.Pages.DockingConnect
{
    public enum ShowStyle
    {
        /// <summary>
        /// Default numbering makes nas 0 and dockin 1.
        /// </summary>
        nas, dockin
    }
}
