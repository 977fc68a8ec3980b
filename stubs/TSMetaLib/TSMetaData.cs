// Stand-in for the camera maker's video metadata reader. It reads the camera's MOV/MP4 file:
// - GPS: the "freeGPS" records the program's own GPS.cs reads (record offsets from the moov
//   "gps " table, or from stco of the track without picture size + 65536; tag at +4, 64 data
//   bytes at +48: hemisphere letters at 25/26, latitude/longitude floats at 28/32). The first
//   record with a fix gives GPSLatitude/GPSLongitude in signed decimal degrees.
// - AgentID and Category: the user id and category the program writes to the camera
//   (SetMetaDataUserID/SetMetaDataCategory). Assumed here to be QuickTime user-data text items
//   in moov/udta: '©aut' (author = the user id) and 'catg' (category).
// Anything not found stays "" (also for files that are not MOV/MP4, e.g. photos).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace TSMetaLib
{
    public class TSMetaData
    {
        private const string AgentIdItem = "\u00A9aut";
        private const string CategoryItem = "catg";
        private static readonly byte[] GpsTag = Encoding.ASCII.GetBytes("freeGPS");
        private static readonly string[] Containers = { "moov", "trak", "mdia", "minf", "stbl", "udta" };

        public string AgentID { get; private set; } = "";
        public string Category { get; private set; } = "";
        public string GPSLatitude { get; private set; } = "";
        public string GPSLongitude { get; private set; } = "";

        public void ParseMetaData(string path)
        {
            try
            {
                using (var file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    var scan = new Scan(file);
                    scan.Walk(0, file.Length, null);
                    AgentID = scan.AgentId ?? "";
                    Category = scan.Category ?? "";
                    ReadFirstFix(file, scan);
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                // An unreadable file has no metadata.
            }
        }

        /// <summary>The first record with a position; table records before stco records.</summary>
        private void ReadFirstFix(FileStream file, Scan scan)
        {
            // The first five stco records carry no position of their own (GPS.cs replaces them by
            // the sixth), so they are skipped when there are more.
            IEnumerable<long> chunkRecords = scan.ChunkRecords.Count >= 6 ? scan.ChunkRecords.Skip(5) : scan.ChunkRecords;
            var candidates = scan.TableRecords.Select(at => new { At = at, PlainDegrees = true })
                .Concat(chunkRecords.Select(at => new { At = at, PlainDegrees = false }));
            foreach (var candidate in candidates)
            {
                byte[] tag = Read(file, candidate.At + 4, GpsTag.Length);
                byte[] record = Read(file, candidate.At + 48, 64);
                if (tag == null || record == null || !tag.SequenceEqual(GpsTag))
                {
                    continue;
                }
                float latitude = BitConverter.ToSingle(record, 28);
                float longitude = BitConverter.ToSingle(record, 32);
                if (latitude == 0 || longitude == 0)
                {
                    continue;
                }
                bool north = record[25] == 'N' || record[25] == 'n';
                bool east = record[26] == 'E' || record[26] == 'e';
                GPSLatitude = Format(ToDegrees(latitude, 90, candidate.PlainDegrees), north);
                GPSLongitude = Format(ToDegrees(longitude, 180, candidate.PlainDegrees), east);
                return;
            }
        }

        /// <summary>
        /// The camera writes degrees and minutes packed as ddmm.mmmm (2503.5 = 25°03.5' = 25.058333°).
        /// In the "gps " table form a value within the plain range is already in degrees.
        /// </summary>
        private static double ToDegrees(float raw, double plainLimit, bool mayBePlain)
        {
            double value = Math.Abs(raw);
            if (mayBePlain && value <= plainLimit)
            {
                return value;
            }
            double degrees = Math.Floor(value / 100);
            return degrees + (value - degrees * 100) / 60;
        }

        private static string Format(double degrees, bool positive)
            => (positive ? degrees : -degrees).ToString("0.######", CultureInfo.InvariantCulture);

        private static byte[] Read(FileStream file, long at, int count)
        {
            if (at < 0 || at + count > file.Length)
            {
                return null;
            }
            var bytes = new byte[count];
            file.Seek(at, SeekOrigin.Begin);
            int done = 0;
            while (done < count)
            {
                int n = file.Read(bytes, done, count - done);
                if (n <= 0)
                {
                    return null;
                }
                done += n;
            }
            return bytes;
        }

        private static long ReadUInt32(byte[] bytes, int at)
            => ((long)bytes[at] << 24) | ((long)bytes[at + 1] << 16) | ((long)bytes[at + 2] << 8) | bytes[at + 3];

        /// <summary>One walk over the box tree, gathering what ParseMetaData needs.</summary>
        private class Scan
        {
            private readonly FileStream file;

            public Scan(FileStream file)
            {
                this.file = file;
            }

            public string AgentId;
            public string Category;
            public readonly List<long> TableRecords = new List<long>();
            public readonly List<long> ChunkRecords = new List<long>();

            /// <summary>Whether the track being walked is a picture track (its stco holds no GPS).</summary>
            private bool trackWithPicture;

            /// <summary>Walks the boxes between start and end; parent is the enclosing box type.</summary>
            public void Walk(long start, long end, string parent)
            {
                for (long at = start; at + 8 <= end; )
                {
                    byte[] header = Read(file, at, 16) ?? Read(file, at, 8);
                    long size = ReadUInt32(header, 0);
                    string type = Encoding.GetEncoding("ISO-8859-1").GetString(header, 4, 4);
                    int headerSize = 8;
                    if (size == 1 && header.Length == 16)
                    {
                        size = (ReadUInt32(header, 8) << 32) | ReadUInt32(header, 12);
                        headerSize = 16;
                    }
                    else if (size == 0)
                    {
                        size = end - at;
                    }
                    if (size < headerSize || at + size > end)
                    {
                        return;     // not a box: not an MP4/MOV file, or damaged
                    }

                    long body = at + headerSize;
                    long bodySize = size - headerSize;
                    if (Array.IndexOf(Containers, type) >= 0)
                    {
                        if (type == "trak")
                        {
                            trackWithPicture = false;
                        }
                        Walk(body, at + size, type);
                    }
                    else if (type == "tkhd")
                    {
                        trackWithPicture = HasPictureSize(body, bodySize);
                    }
                    else if (type == "stco" && !trackWithPicture)
                    {
                        ReadOffsets(body + 4, 4, 65536, ChunkRecords);
                    }
                    else if (type == "gps " && parent == "moov")
                    {
                        ReadOffsets(body + 4, 8, 0, TableRecords);
                    }
                    else if (parent == "udta" && type == AgentIdItem)
                    {
                        AgentId = ReadText(body, bodySize);
                    }
                    else if (parent == "udta" && type == CategoryItem)
                    {
                        Category = ReadText(body, bodySize);
                    }
                    at += size;
                }
            }

            /// <summary>tkhd width and height (16.16 fixed) follow the matrix; version 1 has 64-bit times.</summary>
            private bool HasPictureSize(long body, long bodySize)
            {
                byte[] version = Read(file, body, 1);
                long at = body + (version != null && version[0] == 1 ? 88 : 76);
                byte[] size = at + 8 <= body + bodySize ? Read(file, at, 8) : null;
                return size != null && (ReadUInt32(size, 0) != 0 || ReadUInt32(size, 4) != 0);
            }

            /// <summary>A u32 count at countAt, then entries of entrySize bytes starting with a u32 offset.</summary>
            private void ReadOffsets(long countAt, int entrySize, long add, List<long> into)
            {
                byte[] count = Read(file, countAt, 4);
                if (count == null)
                {
                    return;
                }
                long entries = ReadUInt32(count, 0);
                byte[] table = entries * entrySize <= int.MaxValue ? Read(file, countAt + 4, (int)(entries * entrySize)) : null;
                if (table == null)
                {
                    return;
                }
                for (int i = 0; i < entries; i++)
                {
                    into.Add(ReadUInt32(table, i * entrySize) + add);
                }
            }

            /// <summary>QuickTime text item: u16 length, u16 language, text; otherwise the whole body.</summary>
            private string ReadText(long body, long bodySize)
            {
                byte[] bytes = bodySize <= 4096 ? Read(file, body, (int)bodySize) : null;
                if (bytes == null)
                {
                    return null;
                }
                int length = bytes.Length >= 4 ? (bytes[0] << 8) | bytes[1] : -1;
                string text = length >= 0 && length + 4 <= bytes.Length
                    ? Encoding.UTF8.GetString(bytes, 4, length)
                    : Encoding.UTF8.GetString(bytes);
                return text.Trim('\0', ' ');
            }
        }
    }
}
