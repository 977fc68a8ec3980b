/*
 * One row of video metadata. Every field is text, including dates, coordinates and the SHA2 hash,
 * so no value is parsed or checked here.
 */
using System;

namespace DockingApp
{
    //手動檔案清單(Smart Detection Function)
    public class VideoInfoTable
    {
        public string FileName { get; set; }
        public string Type { get; set; }
        public string Camera { get; set; }
        public string AgentID { get; set; }
        public string GPSLatitude { get; set; }
        public string GPSLongitude { get; set; }
        public string UploadDate { get; set; }
        public string URL { get; set; }
        public string Category { get; set; }
        public string Description { get; set; }
        public string Retention { get; set; }
        public string SHA2 { get; set; }
        public string CreateDate { get; set; }
        /// <summary>
        /// The only non-string property; it stays false until set.
        /// </summary>
        public bool SupportGPS
        {
            get; set;
        }
    }
}
