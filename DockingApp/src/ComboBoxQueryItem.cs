/*
 * Pairs an item name with a checked flag; holds no other behavior.
 */
namespace DockingApp
{
    public class ComboBoxQueryItem
    {
        public string ItemName { get; set; }
        public bool IsChecked { get; set; }
    }
}
