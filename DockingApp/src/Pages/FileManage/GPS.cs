/*
 * Reads the per-second GPS records stored inside a video file and turns them into parallel lists
 * of coordinates, altitude, speed, time and display text. The constructor calls Check_663or655 to
 * look for a "gps " box. If one is found, ParseMOVGPS_663 follows that box's offset table.
 * Otherwise ParseMOVGPS walks the track boxes to a chunk-offset table, and InsertInvalidRecord
 * then prepends one lost-signal record. Both parsers mark missing fixes with ±10000, fill gaps
 * from neighbouring fixes, and open a new segment when a long signal loss ends more than 100 m
 * away. The last-position and lost-signal fields are instance state shared by every parse call
 * made on the same object.
 */
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Globalization;



namespace DockingApp.Pages.FileManage
{
    /// <summary>
    /// Holds the parse state between records; the constructor runs one of the two parsers and keeps
    /// its result in gpsInfo.
    /// </summary>
    class GPS
    {
        /// <summary>
        /// Both parsers fill the record lists in step, one entry per decoded record; the 663
        /// fallback can later replace latitude and longitude with single-element lists.
        /// </summary>
        public struct GPSInfo
        {
            public List<double> latitude;
            public List<double> longitude;
            public List<double> altitude;
            public List<double> speed;
            /// <summary>
            /// Display text such as "N25.041667  E121.5", or "Lost Signal" for a record without a
            /// usable fix.
            /// </summary>
            public List<string> gpscoord;
            public List<GPSTime> time;
            /// <summary>
            /// Indices into the record lists, appended in increasing order: the first valid fix,
            /// then each valid fix that ends a long outage at a new place.
            /// </summary>
            public List<int> Segments;
            /// <summary>
            /// Set to the number of records, not derived from the timestamps.
            /// </summary>
            public int duration;
        }
        /// <summary>
        /// Time of day taken from a record; both parsers always write msms as 0.
        /// </summary>
        public struct GPSTime
        {
            public int hh;
            public int mm;
            public int ss;
            public int msms;
        }
        /// <summary>
        /// Last valid fix seen; the -10000 start value is the lost-signal sentinel, so no distance
        /// is measured before the first valid fix.
        /// </summary>
        private double lastLatitude = -10000;
        private double lastLongitude = -10000;


        // If it's not seen for 10 seconds and the previous 10-second distance exceeds 100 meters, it's considered to be different videos.
        private double DistanceSegment = 100;
        /// <summary>
        /// Number of consecutive lost-signal records after which the next valid fix is compared
        /// with DistanceSegment.
        /// </summary>
        private int SecondSegment = 10;
        /// <summary>
        /// Counts consecutive records whose latitude or longitude is the sentinel; any valid record
        /// resets it to 0.
        /// </summary>
        private int loseSignalCount;
        /// <summary>
        /// Set when loseSignalCount reaches SecondSegment; it stays set after loseSignalCount
        /// resets and is cleared only when a valid fix is compared with the last one.
        /// </summary>
        private bool isLoseSignal;

        /// <summary>
        /// Because GPSInfo holds List references, InsertInvalidRecord's changes to its copy reach
        /// these same lists.
        /// </summary>
        public GPSInfo gpsInfo;
        public GPS(VideoInfoTable videoInfo)
        {
            gpsInfo = new GPSInfo();
            // A file with a "gps " box goes to the offset-table parser; every other file goes to
            // the track walk.
            if (Check_663or655(videoInfo))
            {
                gpsInfo = ParseMOVGPS_663(videoInfo);
            }
            else {
                // The InsertInvalidRecord call below puts one sentinel entry ahead of the first
                // decoded record in each list, so each list has one more entry than the number of
                // payloads read.
                gpsInfo = ParseMOVGPS(videoInfo);
                //[2021/02/03]When the first second is the loss of the signal, the difference between two seconds appears.
                InsertInvalidRecord(gpsInfo,0,1);
            }
        }
        /// <summary>
        /// Walks the boxes from the start of the file. It enters moov by stepping past its 8-byte
        /// header, skips every other box by its size, returns true at the first box typed "gps ",
        /// and returns false once the offset reaches the end of the file.
        /// </summary>
        public bool Check_663or655(VideoInfoTable videoInfo)
        {
            Int64 offset=0;
            Byte[] lengthByte = new Byte[4];
            Byte[] lengthByte64 = new Byte[8];
            Byte[] nextByte = new Byte[4];
            Int64 length = 0;
            string mp4Info = "";
            Boolean has663 = false;
            Boolean h = true;

            FileStream fs = new FileStream(videoInfo.URL, FileMode.Open,FileAccess.Read);
            do
            {
                fs.Seek(offset, System.IO.SeekOrigin.Begin);
                for (int i = 0; i < 4; i++)
                {
                    // Past the end of the file ReadByte returns -1, which Convert.ToByte rejects
                    // with an OverflowException, so a truncated box header ends the scan with an
                    // exception.
                    lengthByte[i] = Convert.ToByte(fs.ReadByte());
                }

                // Box sizes are big-endian; reversing them on little-endian hosts lets
                // BitConverter read them, e.g. bytes 00 00 01 00 give 256.
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(lengthByte);
                }

                length = BitConverter.ToInt32(lengthByte, 0);

                // The 64-bit size counts the extra 8 size bytes as well, so offset plus length
                // still lands on the next box.
                if (length == 1) {
                    //[9-16]byte 存放的才是真正的长度 为 64位 大端
                    fs.Seek(offset+8, System.IO.SeekOrigin.Begin);
                    for (int i = 0; i < 8; i++) {
                        lengthByte64[i] = Convert.ToByte(fs.ReadByte());
                    }
                    if (BitConverter.IsLittleEndian) {
                        Array.Reverse(lengthByte64);
                    }
                    length = BitConverter.ToInt64(lengthByte64, 0);
                }

                fs.Seek(offset+4, System.IO.SeekOrigin.Begin);
                for (int i = 0; i < 4; i++)
                {
                    nextByte[i] = Convert.ToByte(fs.ReadByte());
                }


                mp4Info = System.Text.Encoding.Default.GetString(nextByte);

                // moov is entered rather than skipped: moving past its 8-byte header makes the
                // next read land on its first child box.
                if (mp4Info == "moov")
                { offset += 8; }
                else
                if (mp4Info == "gps ")
                {
                    has663 = true;
                }
                else
                {
                    // A size of 0 means the box runs to the end of the file, so the offset jumps
                    // to fs.Length and the loop ends.
                    offset += length == 0 ? fs.Length - offset : length;
                }

                if (offset >= fs.Length)
                {
                    h = false;
                }
            }
            while (!has663 && h);

            fs.Close();
            return has663;
        }
        /// <summary>
        /// Walks moov, trak, mdia, minf and stbl, skipping tracks with nonzero dimensions, and
        /// reads the first stco table it reaches. It collects the 64-byte payload of each chunk
        /// whose signature matches, then decodes every payload into gpsInfo, fills lost-signal gaps
        /// and marks segment starts.
        /// </summary>
        public  GPSInfo ParseMOVGPS(VideoInfoTable videoInfo)
        {
            //Read the meta information of the video file.
            Int64 offset = 0;
            string gpscoord = "";
            double gpsWest, gpsEast, gpsAltitude, realSS;
            double latitude = 0, longitude = 0;
            GPSTime gpsTime = new GPSTime();
            GPSInfo gpsInfo = new GPSInfo();
            gpsInfo.latitude = new List<double>();
            gpsInfo.longitude = new List<double>();
            gpsInfo.altitude = new List<double>();
            gpsInfo.speed = new List<double>();
            gpsInfo.gpscoord = new List<string>();
            gpsInfo.time = new List<GPSTime>();
            gpsInfo.Segments = new List<int>();

            // Becomes true at the first record whose latitude and longitude are both valid; that
            // record's index becomes the first segment start.
            bool isExistZero = false;
            // First and last record indices whose raw latitude is nonzero; -1 means no such record
            // was seen.
            int zerostart = -1;
            int zeroend = -1;
            int index = 0;
            int step = 0;
            // Offset of the trak being entered. When the walk comes back to a trak at this same
            // offset, the trak is skipped by its size instead of being entered again.
            Int64 skipToNextTrak = 0;
            Byte[] lengthByte64 = new Byte[8];
            Byte[] lengthByte = new Byte[4];
            Int64 length = 0;
            String mp4Type = "";
            Byte[] indexByte = new Byte[4];
            Byte[] nInfoByte = new Byte[4];
            int startIndex = 0;
            int endIndex = 0;
            Byte[] staticInfos = new Byte[4];
            Byte[] nOfColCount = new Byte[4];
            Int32 nOfCol = 0;
            Int32 nColCount = 0;
            Byte[] IndexValue = new Byte[4];
            Int32 gpsStartIndex = 0;
            Byte[] GPSValue = new Byte[64];
            Byte[] checkGPSType = new Byte[7];
            // The seven bytes at record position +4 must equal this sequence for a chunk to count
            // as a GPS record.
            byte[] checkGPSSample = new byte[] { 0x66, 0x72, 0x65, 0x65, 0x47, 0x50, 0x53 };
            List<byte[]> allGPS = new List<byte[]>();
            Boolean isGPS = false;

            Boolean h = true;

            //Open the file to get GPS version number, time, latitude, longitude and other information
            FileStream fs = new FileStream(videoInfo.URL, FileMode.Open,FileAccess.Read);
            do
            {
                //Move to the specified position
                fs.Seek(offset, System.IO.SeekOrigin.Begin);

                // The 32-bit size goes into the upper half of an 8-byte buffer whose first four
                // bytes are zero, so ToInt64 after the reverse yields it as a non-negative value.
                for (int i = 0; i < 4; i++)
                {
                    lengthByte64[i + 4] = Convert.ToByte(fs.ReadByte());
                }

                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(lengthByte64);
                }

                length = BitConverter.ToInt64(lengthByte64, 0);
                // Reversing back puts the zero bytes at the front again, so the next size can be
                // written into positions 4 to 7 without clearing the buffer.
                Array.Reverse(lengthByte64);

                if (length == 1)
                {
                    //[9-16]byte 存放的才是真正的长度 为 64位 大端
                    Byte[] largeSizeByte = new Byte[8];
                    fs.Seek(offset + 8, System.IO.SeekOrigin.Begin);
                    for (int i = 0; i < 8; i++)
                    {
                        largeSizeByte[i] = Convert.ToByte(fs.ReadByte());
                    }
                    if (BitConverter.IsLittleEndian)
                    {
                        Array.Reverse(largeSizeByte);
                    }
                    length = BitConverter.ToInt64(largeSizeByte, 0);
                }


                fs.Seek(offset+4, System.IO.SeekOrigin.Begin);
                for (int i = 0; i < 4; i++)
                {
                    lengthByte[i] = Convert.ToByte(fs.ReadByte());
                }

                mp4Type = System.Text.Encoding.Default.GetString(lengthByte);


                // Container boxes are entered by skipping only their 8-byte header. A trak is
                // entered the first time its offset is seen; when tkhd sets the offset back to
                // that trak, this test fails and the else branch skips the whole trak.
                if (mp4Type == "moov" || mp4Type == "mdia" || mp4Type == "minf" || mp4Type == "stbl" || (mp4Type == "trak" && offset != skipToNextTrak))
                {
                    if (mp4Type == "trak") {
                        skipToNextTrak = offset;
                    }
                    offset += 8;
                }
                else
                {
                    if (mp4Type == "tkhd")
                    {
                        // In a version-0 tkhd, offsets 84 and 88 hold the track width and height.
                        // A track with either value nonzero is skipped by returning to the start
                        // of its trak.
                        fs.Seek(offset + 84, System.IO.SeekOrigin.Begin);
                        for (int i = 0; i < 4; i++)
                        {
                            indexByte[i] = Convert.ToByte(fs.ReadByte());
                        }
                        if (BitConverter.IsLittleEndian)
                        {
                            Array.Reverse(indexByte);
                        }
                        startIndex = BitConverter.ToInt32(indexByte, 0);

                        fs.Seek(offset + 88, System.IO.SeekOrigin.Begin);
                        for (int i = 0; i < 4; i++)
                        {
                            nInfoByte[i] = Convert.ToByte(fs.ReadByte());
                        }
                        if (BitConverter.IsLittleEndian)
                        {
                            Array.Reverse(nInfoByte);
                        }
                        endIndex = BitConverter.ToInt32(nInfoByte, 0);
                        if (startIndex != 0 || endIndex != 0)
                        {
                            offset = skipToNextTrak;
                        }
                        else
                        {
                            // A track with 0×0 dimensions moves on to the box after tkhd, so its
                            // mdia and the boxes inside it are walked next.
                            offset += length;
                        }
                    }
                    else
                    if (mp4Type == "stco")
                    {
                        // Skips the size, the type and the version/flags fields (4+4+4 bytes) to
                        // reach the entry count.
                        offset += 12;
                        fs.Seek(offset, System.IO.SeekOrigin.Begin);
                        for (int i = 0; i < 4; i++)
                        {
                            staticInfos[i] = Convert.ToByte(fs.ReadByte());
                        }

                        if (BitConverter.IsLittleEndian)
                        {
                            Array.Reverse(staticInfos);
                        }
                        nOfColCount = staticInfos;
                        nOfCol = BitConverter.ToInt32(nOfColCount, 0);
 
                        // Each entry is a 4-byte big-endian chunk offset, read in order, each 4
                        // bytes after the previous one.
                        for (nColCount = 1; nColCount <= nOfCol; nColCount++) {
                            offset += 4;
                            fs.Seek(offset, System.IO.SeekOrigin.Begin);
                            for (int i = 0; i < 4; i++)
                            {
                                IndexValue[i] = Convert.ToByte(fs.ReadByte());
                            }
                            if (BitConverter.IsLittleEndian)
                            {
                                Array.Reverse(IndexValue);
                            }

                            //alignment 0c
                            gpsStartIndex = BitConverter.ToInt32(IndexValue, 0);
                            // Each chunk offset is moved 65536 bytes forward before use; the
                            // signature and the payload are read relative to that position.
                            gpsStartIndex += 65536;

                            // A new array for each chunk keeps allGPS entries from sharing one
                            // buffer.
                            GPSValue = new byte[64];

                            // A position within 10 bytes of the end stops reading the table;
                            // records already collected are kept.
                            if (gpsStartIndex >= fs.Length - 10) {
                                Console.WriteLine(fs.Length);
                                break;
                            }
                            fs.Seek(gpsStartIndex + 4, System.IO.SeekOrigin.Begin);

                            for (int i = 0; i < 7; i++)
                            {
                                checkGPSType[i] = Convert.ToByte(fs.ReadByte());
                            }
                            if (checkGPSType.SequenceEqual(checkGPSSample))
                            {
                                // The 64-byte payload starts 48 bytes after the adjusted chunk
                                // position.
                                fs.Seek(gpsStartIndex + 48, System.IO.SeekOrigin.Begin);
                                for (int i = 0; i < 64; i++)
                                {
                                    GPSValue[i] = Convert.ToByte(fs.ReadByte());
                                }

                                allGPS.Add(GPSValue);
                            }
                        }
                        // Setting isGPS ends the box walk after this table, even if the table
                        // produced no records.
                        isGPS = true;
                    }
                    else
                    {
                        offset += length == 0 ? fs.Length - offset : length;
                    }
                }
                if (offset >= fs.Length)
                {
                    h = false;
                }

                // Runs once, in the pass where isGPS has just been set. Bytes 12 to 63 of the
                // sixth record overwrite those of the first five, which keep their first 12 bytes
                // (hour, minute, second), so only their hemisphere, position, speed and altitude
                // fields are replaced.
                if (isGPS) {
                    //2020/12/28 Special treatment: the first five GPS records differ from the later ones, so the sixth record is used as the reference.
                    byte[] replaceValues = new byte[52];
                    if (allGPS.Count >= 6)
                    {
                        Array.Copy(allGPS[5], 12, replaceValues, 0, 52);
                        for (int i = 0; i < 5; i++)
                        {
                            Array.Copy(replaceValues, 0, allGPS[i], 12, 52);
                        }
                    }
                }


            }
            while (!isGPS && h);
            fs.Close();

            // Payload layout as read below: hour, minute and second are 32-bit integers at 0, 4
            // and 8, and hemisphere codes are at 25 and 26. Latitude at 28, longitude at 32, speed
            // at 36 and altitude at 44 are 32-bit floats. All are read in host byte order without
            // reversal.
            foreach (byte[] singleGPSRecord in allGPS)
            {
                gpscoord = "";
                double myLatitude;
                double myongitude;
                byte[] timeOfHoursBytes = new byte[4];
                byte[] timeOfMinutesBytes = new byte[4];
                byte[] timeOfSecondsBytes = new byte[4];
                byte[] gpsLatitudeBytes = new byte[4];
                byte[] gpsLongitudeBytes = new byte[4];
                byte[] gpsAltitudeBytes = new byte[4];
                byte[] gpsSpeedBytes = new byte[4];

                System.Array.Copy(singleGPSRecord, 0, timeOfHoursBytes, 0, 4);
                System.Array.Copy(singleGPSRecord, 4, timeOfMinutesBytes, 0, 4);
                System.Array.Copy(singleGPSRecord, 8, timeOfSecondsBytes, 0, 4);
                System.Array.Copy(singleGPSRecord, 28, gpsLatitudeBytes, 0, 4);
                System.Array.Copy(singleGPSRecord, 32, gpsLongitudeBytes, 0, 4);
                System.Array.Copy(singleGPSRecord, 36, gpsSpeedBytes, 0, 4);
                System.Array.Copy(singleGPSRecord, 44, gpsAltitudeBytes, 0, 4);
                // A raw latitude of 0 counts as lost signal; zerostart keeps the first nonzero
                // index and zeroend the latest one.
                if (BytesToFloat(gpsLatitudeBytes) != 0)
                {
                    zeroend = index;
                    if (zerostart == -1)
                    {
                        zerostart = index;
                    }
                }
                // The raw value is degrees and minutes (ddmm.mmmm). Dividing by 100 splits them,
                // and the fraction times 100/60 gives decimal degrees: 2502.5 becomes 25.025, then
                // 0.025/60×100 = 0.041667, giving 25.041667. A raw 0 becomes -10000, which passes
                // through the conversion unchanged.
                myLatitude = BytesToFloat(gpsLatitudeBytes) != 0 ? BytesToFloat(gpsLatitudeBytes) / 100 : -10000;
                gpsWest = myLatitude - System.Math.Floor(myLatitude);
                gpsWest = gpsWest / 60 * 100 + System.Math.Floor(myLatitude);
                // Any code other than the two accepted ones makes the value negative, so the
                // -10000 sentinel can turn into +10000; isEqualAbs10K tests the absolute value for
                // this reason.
                if (singleGPSRecord[25] == 78 || singleGPSRecord[25] == 110)
                    // N                
                    latitude = System.Math.Round(gpsWest, 6);
                else
                    // S                
                    latitude = -System.Math.Round(gpsWest, 6);
                gpsInfo.latitude.Add(latitude);


                myongitude = BytesToFloat(gpsLongitudeBytes) != 0 ? BytesToFloat(gpsLongitudeBytes) / 100 : -10000;
                gpsEast = myongitude - System.Math.Floor(myongitude);
                gpsEast = gpsEast / 60 * 100 + System.Math.Floor(myongitude);
                if (singleGPSRecord[26] == 69 || singleGPSRecord[26] == 101)
                    // E
                    longitude = System.Math.Round(gpsEast, 6);
                else
                    // W
                    longitude = -System.Math.Round(gpsEast, 6);
                gpsInfo.longitude.Add(longitude);


                // An altitude of exactly 0 is also stored as the -10000 sentinel.
                gpsAltitude = BytesToFloat(gpsAltitudeBytes) != 0 ? BytesToFloat(gpsAltitudeBytes) : -10000;
                realSS= System.Convert.ToDouble(gpsAltitude, System.Globalization.CultureInfo.InvariantCulture);

                gpsInfo.altitude.Add(System.Math.Round(realSS, 6));

                // 1.852 converts knots to km/h; a raw speed of exactly 0 is stored as -10000.
                gpsInfo.speed.Add(BytesToFloat(gpsSpeedBytes) != 0 ? BytesToFloat(gpsSpeedBytes) * 1.852 : -10000.0);


                gpsTime.hh = BytesToInt(timeOfHoursBytes);
                gpsTime.mm = BytesToInt(timeOfMinutesBytes);
                gpsTime.ss = BytesToInt(timeOfSecondsBytes);
                gpsTime.msms = 0;

                gpsInfo.time.Add(gpsTime);

                // The text pairs the hemisphere letter with the magnitude, undoing the sign added
                // above: latitude -33.5 with a south code gives "S33.5".
                if (singleGPSRecord[25] == 78 || singleGPSRecord[25] == 110)
                {
                    // N                
                    gpscoord += "N" + latitude.ToString();
                }
                else
                {

                    // S                
                    gpscoord += "S" + (-latitude).ToString();
                }
                if (singleGPSRecord[26] == 69 || singleGPSRecord[26] == 101)
                {
                    // E
                    gpscoord += "  E" + longitude.ToString();

                }
                else
                {
                    // W
                    gpscoord += "  W" + (-longitude).ToString();
                }
                gpsInfo.gpscoord.Add(gpscoord);

                index += 1; //Time, latitude and longitude

                //[2021/07/02] Count the consecutive seconds without signal.
                if (isEqualAbs10K(latitude) || isEqualAbs10K(longitude))
                {
                    loseSignalCount++;
                }
                else { loseSignalCount = 0; }
                // Count - 1 is the index of the record just appended.
                if (!isExistZero && !isEqualAbs10K(longitude) && !isEqualAbs10K(latitude)) { gpsInfo.Segments.Add(gpsInfo.latitude.Count - 1); isExistZero = true; }

                if (isExistZero)
                {

                    // Ten sentinel records in a row set isLoseSignal. If the next valid fix lies
                    // more than 100 m from the last valid one, its index starts a new segment;
                    // otherwise it continues the current segment. The flag is cleared on that fix
                    // either way.
                    if (loseSignalCount >= SecondSegment) { 
                        isLoseSignal = true;
                    }

                    if (isLoseSignal)
                    {
                        if (!isEqualAbs10K(longitude)
                            && !isEqualAbs10K(latitude)
                            && !isEqualAbs10K(lastLongitude)
                            && !isEqualAbs10K(lastLatitude))
                        {


                            if (GetDistance(longitude, lastLongitude, latitude, lastLatitude) > DistanceSegment)
                            {
                                gpsInfo.Segments.Add(gpsInfo.latitude.Count - 1);
                            }


                            isLoseSignal = false;
                        }

                    }
                }


                // Only valid fixes update the last position, so the check after an outage compares
                // with the fix from before it.
                if (!isEqualAbs10K(latitude) && !isEqualAbs10K(longitude))
                {
                    lastLongitude = longitude;
                    lastLatitude = latitude;
                }
            }

            // Records before zerostart take the first valid position, and records after zeroend
            // take the last one. Sentinel records in between copy the previous record, which has
            // already been filled, so a run of gaps carries one value forward. For example,
            // latitudes [gap, 25.1, gap, gap, 25.3, gap] become [25.1, 25.1, 25.1, 25.1, 25.3,
            // 25.3]. Speed and time stay as read.
            if (zerostart != -1) //The non-emptiness can be calculated.
            {
                if (zerostart != 0)
                {
                    //If the first segment is not empty, the values before the start are filled.
                    for (int i = 0; i < zerostart; i++)
                    {
                        gpsInfo.latitude[i] = gpsInfo.latitude[zerostart];
                        gpsInfo.longitude[i] = gpsInfo.longitude[zerostart];
                        gpsInfo.altitude[i] = gpsInfo.altitude[zerostart];
                        gpsInfo.gpscoord[i] = "Lost Signal";
                    }
                }
                //and fill the rest.
                for (int i = zeroend + 1; i < gpsInfo.gpscoord.Count; i++)
                {
                    gpsInfo.latitude[i] = gpsInfo.latitude[zeroend];
                    gpsInfo.longitude[i] = gpsInfo.longitude[zeroend];
                    gpsInfo.altitude[i] = gpsInfo.altitude[zeroend];
                    gpsInfo.gpscoord[i] = "Lost Signal";
                }
                //But between the two points in the middle. If it is empty,
                for (int i = 1; i < gpsInfo.gpscoord.Count; i++)
                {
                    if (isEqualAbs10K(gpsInfo.latitude[i]))
                    {
                        gpsInfo.latitude[i] = gpsInfo.latitude[i - 1];
                        gpsInfo.longitude[i] = gpsInfo.longitude[i - 1];
                        gpsInfo.altitude[i] = gpsInfo.altitude[i - 1];
                        gpsInfo.gpscoord[i] = "Lost Signal";
                    }
                }
            }
            else //Empty records and modify the GPS display record.
            {
                // With no nonzero latitude, positions keep the sentinel and only the display text
                // changes.
                for (int i = 0; i < gpsInfo.gpscoord.Count; i++)
                {
                    if (isEqualAbs10K(gpsInfo.latitude[i]))
                    {
                        gpsInfo.gpscoord[i] = "Lost Signal";
                    }
                }
            }

            // The log compares the record count with the span between the first and last
            // timestamps plus one.
            if (gpsInfo.time.Count > 0)
            {
                GPSTime dtStart = gpsInfo.time[0];//Start time
                GPSTime dtEnd = gpsInfo.time[gpsInfo.time.Count - 1];
                gpsInfo.duration = gpsInfo.latitude.Count;
                Console.WriteLine("gpsInfo.time.Count="+ gpsInfo.time.Count+",Real second is "+(TimeGetOffset(dtEnd, dtStart) + 1) + (step > 0 ? "," + "total " + step + " seconds dropped" : ""));
            }

            return gpsInfo;
        }
        /// <summary>
        /// Decodes the same payloads as ParseMOVGPS but finds them through the "gps " box: a 32-bit
        /// count follows 12 bytes into the box, then 8-byte entries whose first 4 bytes give a
        /// record's absolute file position, with no 65536 shift. Raw coordinates may already be in
        /// decimal degrees. When no record has a usable fix, the coordinates stored in videoInfo
        /// are used.
        /// </summary>
        public GPSInfo ParseMOVGPS_663(VideoInfoTable videoInfo) {

            Stopwatch stopwatch;
            //Read the metadata of video files.
            Int64 offset = 0;
            string gpscoord = "";
            double gpsWest, gpsEast, gpsAltitude,realSS;
            double latitude = 0, longitude = 0;
            GPSTime gpsTime = new GPSTime();
            GPSInfo gpsInfo = new GPSInfo();
            gpsInfo.latitude = new List<double>();
            gpsInfo.longitude = new List<double>();
            gpsInfo.altitude = new List<double>();
            gpsInfo.speed = new List<double>();
            gpsInfo.gpscoord = new List<string>();
            gpsInfo.time = new List<GPSTime>();
            gpsInfo.Segments = new List<int>();

            bool isExistZero = false;
            int zerostart = -1;
            int zeroend = -1;
            int foreachTime = 0;
            long step = 0;
            Byte[] lengthByte64 = new Byte[8];
            Byte[] lengthByte = new Byte[4];
            Int64 length = 0;
            String mp4Type = "";
            Byte[] mp4gpsCount = new Byte[4];
            Int32 gpsCount = 0;
            Int32 gpsIndex = 0;
            Byte[] IndexValue = new Byte[4];
            Int32 gpsStartIndex = 0;
            Byte[] GPSValue = new Byte[64];
            Byte[] checkGPSType = new Byte[7];
            byte[] checkGPSSample = new byte[] { 0x66, 0x72, 0x65, 0x65, 0x47, 0x50, 0x53 };
            List<byte[]> allGPS = new List<byte[]>();
            Boolean isGPS = false;
            Boolean h = true;



            //Open the file read GPS version number, time, latitude and longitude information
            FileStream fs = new FileStream(videoInfo.URL, FileMode.Open, FileAccess.Read);
            do
            {
                //Mobile to the specified position
                fs.Seek(offset, System.IO.SeekOrigin.Begin);

                for (int i = 0; i < 4; i++)
                {
                    lengthByte[i] = Convert.ToByte(fs.ReadByte());
                }
                if (BitConverter.IsLittleEndian)
                {
                    Array.Reverse(lengthByte);
                }

                // Box sizes here are read as signed 32-bit values; a size of 1 still switches to
                // the 64-bit size after the type field.
                length = BitConverter.ToInt32(lengthByte, 0);

                if (length == 1)
                {
                    //[9-16]byte 存放的才是真正的长度 为 64位 大端
                    fs.Seek(offset + 8, System.IO.SeekOrigin.Begin);
                    for (int i = 0; i < 8; i++)
                    {
                        lengthByte64[i] = Convert.ToByte(fs.ReadByte());
                    }
                    if (BitConverter.IsLittleEndian)
                    {
                        Array.Reverse(lengthByte64);
                    }
                    length = BitConverter.ToInt64(lengthByte64, 0);
                }



                fs.Seek(offset + 4, System.IO.SeekOrigin.Begin);

                for (int i = 0; i < 4; i++)
                {
                    lengthByte[i] = Convert.ToByte(fs.ReadByte());
                }


                mp4Type = System.Text.Encoding.Default.GetString(lengthByte);
                

                if (mp4Type == "moov")
                {
                    offset += 8;
                }
                else if (mp4Type == "gps ")
                {
                    // Skips the box header and four more bytes to reach the record count.
                    offset += 12;

                    fs.Seek(offset, System.IO.SeekOrigin.Begin);
                    for (int i = 0; i < 4; i++)
                    {
                        mp4gpsCount[i] = Convert.ToByte(fs.ReadByte());
                    }


                    if (BitConverter.IsLittleEndian)
                    {
                        Array.Reverse(mp4gpsCount);
                    }

                    gpsCount = BitConverter.ToInt32(mp4gpsCount, 0);//Maximum 32 bits
                    // Each entry is 8 bytes; only the first 4, a big-endian position, are read,
                    // and offset += 8 below steps over the whole entry.
                    offset += 4;

                    // Times the table loop for the console log only; the result does not depend on
                    // it.
                    stopwatch = new Stopwatch();
                    stopwatch.Reset();
                    stopwatch.Start();
                    for (gpsIndex = 1; gpsIndex <= gpsCount; gpsIndex++) {
  

                        fs.Seek(offset, System.IO.SeekOrigin.Begin);
                        for (int i = 0; i < 4; i++)
                        {
                            IndexValue[i] = Convert.ToByte(fs.ReadByte());
                        }


                        if (BitConverter.IsLittleEndian)
                        {
                            Array.Reverse(IndexValue);
                        }
                        gpsStartIndex = BitConverter.ToInt32(IndexValue, 0);

                        GPSValue = new byte[64];

                        // A position within 10 bytes of the end stops the table loop, keeping
                        // records already read.
                        if (gpsStartIndex >= fs.Length - 10) {

                            Console.WriteLine(fs.Length);

                            break;
                        }



                        fs.Seek(gpsStartIndex + 4, System.IO.SeekOrigin.Begin);

                        for (int i = 0; i < 7; i++)
                        {
                            checkGPSType[i] = Convert.ToByte(fs.ReadByte());
                        }


                        
                        if (checkGPSType.SequenceEqual(checkGPSSample))
                        {

                            fs.Seek(gpsStartIndex + 48, System.IO.SeekOrigin.Begin);
                            for (int i = 0; i < 64; i++)
                            {
                                GPSValue[i] = Convert.ToByte(fs.ReadByte());
                            }

                            allGPS.Add(GPSValue);

                        }

                        offset += 8;


                    }

                    stopwatch.Stop();
                    string ts = stopwatch.Elapsed.TotalMilliseconds.ToString();
                    Console.WriteLine("for loop1 = {0}", ts);

                    isGPS = true;
                }
                else//舍弃的部分
                {
                    // Every box other than moov and "gps " is skipped by its size.
                    offset += length;
                }

                if (offset >= fs.Length)
                {
                    h = false;
                }


                if (isGPS)
                {
                    //2020/12/28特殊处理，前5笔GPS数据跟之后的数据不一样，所以根据第6个数据作为参考值。
                    byte[] replaceValues = new byte[52];
                    // Needs at least six records; with fewer, the first five stay as read.
                    if (allGPS.Count >= 6)
                    {
                        Array.Copy(allGPS[5], 12, replaceValues, 0, 52);
                        for (int i = 0; i < 5; i++)
                        {
                            Array.Copy(replaceValues, 0, allGPS[i], 12, 52);
                        }
                    }
                }

            }
            while (!isGPS && h);
            fs.Close();

            // Decoding below matches ParseMOVGPS except for the coordinate rules.
            foreach (byte[] singleGPSRecord in allGPS) {


                gpscoord = "";
               
                byte[] timeOfHoursBytes = new byte[4];
                byte[] timeOfMinutesBytes = new byte[4];
                byte[] timeOfSecondsBytes = new byte[4];
                byte[] gpsLatitudeBytes = new byte[4];
                byte[] gpsLongitudeBytes = new byte[4];
                byte[] gpsAltitudeBytes = new byte[4];
                byte[] gpsSpeedBytes = new byte[4];



                System.Array.Copy(singleGPSRecord, 0, timeOfHoursBytes, 0, 4);
                System.Array.Copy(singleGPSRecord, 4, timeOfMinutesBytes, 0, 4);
                System.Array.Copy(singleGPSRecord, 8, timeOfSecondsBytes, 0, 4);
                System.Array.Copy(singleGPSRecord, 28, gpsLatitudeBytes, 0, 4);
                System.Array.Copy(singleGPSRecord, 32, gpsLongitudeBytes, 0, 4);
                System.Array.Copy(singleGPSRecord, 36, gpsSpeedBytes, 0, 4);
                System.Array.Copy(singleGPSRecord, 44, gpsAltitudeBytes, 0, 4);


                if (BytesToFloat(gpsLatitudeBytes) != 0)
                {
                    zeroend = foreachTime;
                    if (zerostart == -1)
                    {
                        zerostart = foreachTime;
                    }
                }
                // A raw magnitude above 90 is treated as ddmm.mmmm and converted as in
                // ParseMOVGPS; smaller values are taken as decimal degrees already. Raw 2502.5
                // gives 25.041667, while raw 25.0417 stays 25.0417. A raw 0 becomes -10000 in the
                // second branch.
                if (Math.Abs(BytesToFloat(gpsLatitudeBytes)) > 90)
                {
                    gpsWest = BytesToFloat(gpsLatitudeBytes) != 0 ? BytesToFloat(gpsLatitudeBytes) / 100 : -10000;
                    gpsWest = gpsWest - Math.Floor(gpsWest);
                    gpsWest = gpsWest / 60 * 100 + Math.Floor(BytesToFloat(gpsLatitudeBytes) != 0 ? BytesToFloat(gpsLatitudeBytes) / 100 : -10000);
                }
                else {
                    gpsWest = BytesToFloat(gpsLatitudeBytes) != 0 ? BytesToFloat(gpsLatitudeBytes) : -10000;
                }

                if (singleGPSRecord[25] == 78 || singleGPSRecord[25] == 110)
                    // N                
                    latitude = Math.Round(gpsWest, 6);
                else
                    // S                
                    latitude = -Math.Round(gpsWest, 6);
                gpsInfo.latitude.Add(latitude);
                
                // Longitude uses 180 as the limit: raw 12130.0 gives 121.3, then 0.3/60×100 = 0.5,
                // so 121.5; raw 121.5 stays unchanged.
                if (Math.Abs(BytesToFloat(gpsLongitudeBytes)) > 180)
                {
                    gpsEast = BytesToFloat(gpsLongitudeBytes) != 0 ? BytesToFloat(gpsLongitudeBytes) / 100 : -10000;
                    gpsEast = gpsEast - Math.Floor(gpsEast);
                    gpsEast = gpsEast / 60 * 100 + Math.Floor(BytesToFloat(gpsLongitudeBytes) != 0 ? BytesToFloat(gpsLongitudeBytes) / 100 : -10000);
                }
                else {
                    gpsEast = BytesToFloat(gpsLongitudeBytes) != 0 ? BytesToFloat(gpsLongitudeBytes) : -10000;

                }
                if (singleGPSRecord[26] == 69 || singleGPSRecord[26] == 101)
                    // E
                    longitude = Math.Round(gpsEast, 6);
                else
                    // W
                    longitude = -Math.Round(gpsEast, 6);
                gpsInfo.longitude.Add(longitude);
            

               

                gpsAltitude = BytesToFloat(gpsAltitudeBytes) != 0 ? BytesToFloat(gpsAltitudeBytes) : -10000;

                realSS = System.Convert.ToDouble(gpsAltitude, System.Globalization.CultureInfo.InvariantCulture);

                gpsInfo.altitude.Add(Math.Round(realSS, 6));

                gpsInfo.speed.Add((BytesToFloat(gpsSpeedBytes) != 0 ? (BytesToFloat(gpsSpeedBytes) * 1.852) : -10000));


                gpsTime.hh = BytesToInt(timeOfHoursBytes);
                gpsTime.mm = BytesToInt(timeOfMinutesBytes);
                gpsTime.ss = BytesToInt(timeOfSecondsBytes);
                gpsTime.msms = 0;

                gpsInfo.time.Add(gpsTime);



                if (singleGPSRecord[25] == 78 || singleGPSRecord[25] == 110)
                {
                    // N                
                    gpscoord += "N" + latitude.ToString();
                }
                else
                {
                    // S                
                    gpscoord += "S" + (-latitude).ToString();
                }
                if (singleGPSRecord[26] == 69 || singleGPSRecord[26] == 101)
                {
                    // E
                    gpscoord += "  E" + longitude.ToString();

                }
                else
                {
                    // W
                    gpscoord += "  W" + (-longitude).ToString();
                }
                gpsInfo.gpscoord.Add(gpscoord);

                foreachTime += 1; //Time, latitude and longitude

                //Calculate the start frame.

                //[2021/07/02] Count the consecutive seconds without signal.
                if (isEqualAbs10K(latitude) || isEqualAbs10K(longitude))
                {
                    loseSignalCount++;
                }
                else { loseSignalCount = 0;}
                if (!isExistZero && !isEqualAbs10K(longitude) && !isEqualAbs10K(latitude)) { gpsInfo.Segments.Add(gpsInfo.latitude.Count - 1); isExistZero = true; }

                if (isExistZero) {

                    if (loseSignalCount >= SecondSegment) {
                        isLoseSignal = true; 
                    }

                    if (isLoseSignal)
                    {
                        if (!isEqualAbs10K(longitude)
                            && !isEqualAbs10K(latitude) 
                            && !isEqualAbs10K(lastLongitude) 
                            && !isEqualAbs10K(lastLatitude))
                        {

                            
                            if (GetDistance(longitude, lastLongitude, latitude, lastLatitude) > DistanceSegment) {
                                gpsInfo.Segments.Add(gpsInfo.latitude.Count - 1);
                            }


                            isLoseSignal = false;
                        }
                        
                    }
                }
              

                if (!isEqualAbs10K(latitude) && !isEqualAbs10K(longitude))
                {
                    lastLongitude = longitude;
                    lastLatitude = latitude;
                }


            }

            // Gap filling is the same as in ParseMOVGPS.
            if (zerostart != -1) //Non-Empty records can be computed.
            {
                if (zerostart != 0)
                {
                    //If the first segment is not empty, the values before the start are filled.
                    for (int i = 0; i < zerostart; i++)
                    {
                        gpsInfo.latitude[i] = gpsInfo.latitude[zerostart];
                        gpsInfo.longitude[i] = gpsInfo.longitude[zerostart];
                        gpsInfo.altitude[i] = gpsInfo.altitude[zerostart];
                        gpsInfo.gpscoord[i] = "Lost Signal";
                    }
                }
                //The remainder has been filled.
                for (int i = zeroend + 1; i < gpsInfo.gpscoord.Count; i++)
                {
                    gpsInfo.latitude[i] = gpsInfo.latitude[zeroend];
                    gpsInfo.longitude[i] = gpsInfo.longitude[zeroend];
                    gpsInfo.altitude[i] = gpsInfo.altitude[zeroend];
                    gpsInfo.gpscoord[i] = "Lost Signal";
                }
                //But between the two points in the middle, if there is a value that is empty, then it's equal to the previous one.
                for (int i = 1; i < gpsInfo.gpscoord.Count; i++) {
                    if (isEqualAbs10K(gpsInfo.latitude[i]))
                    {
                        gpsInfo.latitude[i] = gpsInfo.latitude[i - 1];
                        gpsInfo.longitude[i] = gpsInfo.longitude[i - 1];
                        gpsInfo.altitude[i] = gpsInfo.altitude[i - 1];
                        gpsInfo.gpscoord[i] = "Lost Signal";
                    }
                }
            }
            else //When all is empty, modify the GPS display records
            {
                for (int i = 0; i < gpsInfo.gpscoord.Count; i++)
                {
                    if (isEqualAbs10K(gpsInfo.latitude[i]))
                    {
                        gpsInfo.gpscoord[i] = "Lost Signal";
                    }
                }
            }

            if (gpsInfo.time.Count > 0)
            {
                GPSTime dtStart = gpsInfo.time[0];//Start time
                GPSTime dtEnd = gpsInfo.time[gpsInfo.time.Count - 1];
                gpsInfo.duration = gpsInfo.latitude.Count;
                Console.WriteLine("gpsInfo.time.Count=" + gpsInfo.time.Count + ",Real second is " + (TimeGetOffset(dtEnd, dtStart) + 1) + (step > 0 ? "," + "total " + step + " seconds dropped" : ""));
            }


            //  Check if it's empty, if gpsinfo.gpscoord is fully available.
            var coord = gpsInfo.gpscoord.ToList();
            // True when every display text contains "Lost Signal", and also when there are no
            // records at all, since Any over an empty list is false.
            if (!coord.Any(x => !x.Contains("Lost Signal")))
            {
                // Here are all the missing data.
                // The database-recorded latitude and longitude are used directly.
                // 2020/5/6
                if (!String.IsNullOrEmpty(videoInfo.GPSLongitude))
                {
                    // Adds segment 0 and replaces latitude and longitude with one-element lists
                    // parsed from videoInfo; the other lists keep their lengths. double.Parse uses
                    // the current culture and throws on text it cannot parse.
                    gpsInfo.Segments.Add(0);
                    gpsInfo.latitude = new List<double>{double.Parse(videoInfo.GPSLatitude)};
                    gpsInfo.longitude = new List<double>{double.Parse(videoInfo.GPSLongitude)};
                }
            }

            return gpsInfo;

        }



        /// <summary>
        /// Seconds from timeStart to timeEnd within one day: 10:00:05 to 10:01:00 gives 36060 −
        /// 36005 = 55. A span that crosses midnight comes out negative.
        /// </summary>
        private int TimeGetOffset(GPSTime timeEnd, GPSTime timeStart)
        {
            long end = timeEnd.hh * 3600L + timeEnd.mm * 60L + timeEnd.ss;
            UInt64 start = (UInt64)timeStart.hh * 3600 + (UInt64)timeStart.mm * 60 + (UInt64)timeStart.ss;

            return (int)(end - (long)start);
        }

        private float BytesToFloat(byte[] bytes)
        {
            // Reads the first four bytes as a float in host byte order.
            return BitConverter.ToSingle(bytes, 0);
        }
        private int BytesToInt(byte[] bytes)
        {
            return BitConverter.ToInt32(bytes, 0);
        }
        //Latitude and longitude, calculate the distance
        private double GetDistance(double long1, double long2, double lat1, double lat2)
        {
            // Haversine distance in metres on a sphere with a 6373 km radius; the longitudes come
            // first in the parameter list. A latitude difference of 0.001° gives about 111 m.
            double radLong1 = long1 * Math.PI / 180.0;
            double radLong2 = long2 * Math.PI / 180.0;
            double radLat1 = lat1 * Math.PI / 180.0;
            double radLat2 = lat2 * Math.PI / 180.0;
            double a = radLat2 - radLat1;
            double b = radLong2 - radLong1;
            double h = Math.Pow(Math.Sin(a / 2), 2) + Math.Cos(radLat1) * Math.Cos(radLat2) * Math.Pow(Math.Sin(b / 2), 2);
            double result = 2 * Math.Atan2(Math.Sqrt(h), Math.Sqrt(1 - h));
            return result * 6373 * 1000;
        }

        //[110] Absolute value compared with 10000
        public static bool isEqualAbs10K(double value)
        {
            // True for both +10000 and -10000, the lost-signal sentinel with either sign; the
            // comparison is exact, so nearby values are false.
            return (Math.Abs(value).Equals(10000));
        }

        /// <summary>
        /// When there is at least one record, inserts count sentinel records at positions 0 to
        /// count−1 of every per-record list, with time 00:00:00 and empty display text. It then
        /// adds count to each segment index at or above startIndex.
        /// </summary>
        public void InsertInvalidRecord(GPSInfo gpsInfo, int startIndex, int count)
        {
            if (gpsInfo.time.Count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    gpsInfo.time.Insert(i, new GPSTime());
                    gpsInfo.latitude.Insert(i, -10000);
                    gpsInfo.longitude.Insert(i, -10000);
                    gpsInfo.altitude.Insert(i, -10000);
                    gpsInfo.speed.Insert(i, -10000);
                    gpsInfo.gpscoord.Insert(i, "");
                }
            }
            if (gpsInfo.Segments.Count > 0)
            {
                for (int i = 0; i < gpsInfo.Segments.Count; i++)
                {
                    if (startIndex <= gpsInfo.Segments[i])
                    {

                        // For example, Segments [0, 17] with startIndex 0 and count 1 become [1,
                        // 18], so each index still points at the same decoded record.
                        gpsInfo.Segments[i] += count;

                    }
                }
            }
            Console.WriteLine("[GPS records] Conpensate " + count + " seconds from index "+startIndex);
        }

    }
}
