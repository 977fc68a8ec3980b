/*
 * Fixed values for the app: page index numbers, two limits, string names, and a table mapping
 * model codes to display labels. All but the dictionary are const, so their values are copied into
 * every place that reads them, and changing one means rebuilding those places.
 */
using System.Collections.Generic;

namespace DockingApp
{
    internal static class Constants_
    {
        public const bool isCustomizedToolBox = false;

        public const string CustomizedUID = "None";
        public const int MaxModel = 10;
        /// <summary>
        /// The page indices run from 0 to 5 with no gaps or repeats.
        /// </summary>
        public const int statusPage = 0;
        public const int settingsPage = 1;
        public const int toolsPage = 2;
        public const int FilePage = 3;
        public const int RevocerPage = 4;
        public const int VideoAnalyticPage = 5;

        public const int MaxBackupThread = 200;

        public const string PlateDetect = "PlateDetect";
        public const string BackupAndFormat = "BackupAndFormat";
        public const string AutoBackUp = "AutoBackUp";
        /// <summary>
        /// Several values differ from their constant names, for example BackUpPath holds BackupPath
        /// and UseDefaultPwd holds DefaultPassword, so search by value when tracing where a name is
        /// used.
        /// </summary>
        public const string BackUpPath = "BackupPath";
        public const string AutoSyncTime = "AutoSyncTime";
        public const string UserLanguage = "UserLanguage";
        public const string UseDefaultPwd = "DefaultPassword";
        public const string Password = "Words";
        public const string DataEncrypt = "DataEncrypt";
        public const string BackupFolderType = "BackupFolderType";

        /// <summary>
        /// Seventeen codes map onto seven labels, with several codes sharing one label. readonly
        /// fixes only the reference, so entries can still be added or changed. Lookup is
        /// case-sensitive, and the indexer throws KeyNotFoundException for an unlisted code.
        /// </summary>
        public static readonly Dictionary<string, string> DefaultLabelDic = new Dictionary<string, string>()
        {
            { "DPB10", "Galvonia DPB10" },
            { "DPB10B", "Galvonia DPB10" },
            { "DPB20", "Galvonia DPB20" },
            { "DPB30A", "Galvonia DPB30" },
            { "DPB52", "Galvonia DPB52" },
            { "DPB60A", "Galvonia DPB60" },
            { "DB5051", "Galvonia DPB60" },
            { "DB5052", "Galvonia DPB60" },
            { "DB5060", "Galvonia DPB70" },
            { "DB5012", "Galvonia DPB10" },
            { "DB5013", "Galvonia DPB10" },
            { "DB5031", "Galvonia DPB30" },
            { "DB5032", "Galvonia DPB30" },
            { "DB5033", "Galvonia DPB30" },
            { "DB5034", "Galvonia DPB30" },
            { "DB5070", "Galvonia DPB40" },
            { "DB5071", "Galvonia DPB40" }
        };
    }
}
