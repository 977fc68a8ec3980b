/*
 * Plain data holder for one file entry: text fields, plus a numeric Size beside a separate
 * SizeText string that nothing here keeps in step with it.
 */
namespace DockingApp
{
    public class DatabaseFileInfo
    {
        public string Title { get; set; }
        public string Date { get; set; }
        public string Category { get; set; }
        public string Owner { get; set; }
        public string Type { get; set; }
        public long Size { get; set; }
        public string SizeText { get; set; }

        public string Device { get; set; }

        public string URL { get; set; }

        public string Description { get; set; }

    }
}
