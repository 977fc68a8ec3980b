// Stand-in for the Zeroconf mDNS resolver library: the DNS wire format (RFC 1035, with the
// mDNS rules of RFC 6762) needed for one PTR query and for reading PTR, SRV, TXT and A answers.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;

namespace Zeroconf
{
    internal enum DnsType : ushort
    {
        A = 1,
        Ptr = 12,
        Txt = 16,
        Srv = 33,
    }

    /// <summary>One resource record; only the fields of its own type are set.</summary>
    internal class DnsRecord
    {
        public string Name;
        public DnsType Type;
        public string Target;           // PTR: the instance; SRV: the host
        public int Port;                // SRV
        public List<string> Texts;      // TXT: the character strings
        public IPAddress Address;       // A
    }

    internal static class DnsMessage
    {
        private const ushort ClassIn = 1;
        private const ushort UnicastResponseBit = 0x8000;
        private const ushort ResponseFlag = 0x8000;

        /// <summary>A query with one question: PTR records of the name, answer by unicast wanted.</summary>
        public static byte[] CreatePtrQuery(string name)
        {
            var bytes = new List<byte>();
            WriteUInt16(bytes, 0);      // id: 0 in mDNS
            WriteUInt16(bytes, 0);      // flags: standard query
            WriteUInt16(bytes, 1);      // questions
            WriteUInt16(bytes, 0);      // answers
            WriteUInt16(bytes, 0);      // authority
            WriteUInt16(bytes, 0);      // additional
            foreach (string label in name.TrimEnd('.').Split('.'))
            {
                byte[] text = Encoding.UTF8.GetBytes(label);
                bytes.Add((byte)text.Length);
                bytes.AddRange(text);
            }
            bytes.Add(0);
            WriteUInt16(bytes, (ushort)DnsType.Ptr);
            WriteUInt16(bytes, ClassIn | UnicastResponseBit);
            return bytes.ToArray();
        }

        /// <summary>
        /// The records of all sections of a response. A query (ours, looped back) or a message
        /// that does not parse gives no records.
        /// </summary>
        public static List<DnsRecord> ParseResponse(byte[] message)
        {
            var records = new List<DnsRecord>();
            try
            {
                if (message.Length < 12 || (ReadUInt16(message, 2) & ResponseFlag) == 0)
                {
                    return records;
                }
                int questions = ReadUInt16(message, 4);
                int count = ReadUInt16(message, 6) + ReadUInt16(message, 8) + ReadUInt16(message, 10);
                int offset = 12;
                for (int i = 0; i < questions; i++)
                {
                    ReadName(message, ref offset);
                    offset += 4;    // type, class
                }
                for (int i = 0; i < count; i++)
                {
                    DnsRecord record = ReadRecord(message, ref offset);
                    if (record != null)
                    {
                        records.Add(record);
                    }
                }
            }
            catch (Exception ex) when (ex is IndexOutOfRangeException || ex is ArgumentException)
            {
                // A truncated message: keep the records read so far.
            }
            return records;
        }

        /// <summary>Reads one record and moves past it; returns null for types not needed here.</summary>
        private static DnsRecord ReadRecord(byte[] message, ref int offset)
        {
            string name = ReadName(message, ref offset);
            var type = (DnsType)ReadUInt16(message, offset);
            int length = ReadUInt16(message, offset + 8);   // after type, class, ttl
            int data = offset + 10;
            offset = data + length;
            if (offset > message.Length)
            {
                throw new IndexOutOfRangeException();
            }

            var record = new DnsRecord { Name = name, Type = type };
            switch (type)
            {
                case DnsType.Ptr:
                    record.Target = ReadName(message, ref data);
                    return record;
                case DnsType.Srv:
                    record.Port = ReadUInt16(message, data + 4);    // after priority, weight
                    data += 6;
                    record.Target = ReadName(message, ref data);
                    return record;
                case DnsType.Txt:
                    record.Texts = new List<string>();
                    // Each string is a length byte and its text; one running past the record ends it.
                    for (int at = data; at < data + length && at + 1 + message[at] <= data + length; at += 1 + message[at])
                    {
                        if (message[at] > 0)
                        {
                            record.Texts.Add(Encoding.UTF8.GetString(message, at + 1, message[at]));
                        }
                    }
                    return record;
                case DnsType.A:
                    if (length != 4)
                    {
                        return null;
                    }
                    var address = new byte[4];
                    Array.Copy(message, data, address, 0, 4);
                    record.Address = new IPAddress(address);
                    return record;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Reads a domain name at offset (moving offset past it), following compression pointers.
        /// Labels are joined with '.', without a trailing dot.
        /// </summary>
        private static string ReadName(byte[] message, ref int offset)
        {
            var labels = new List<string>();
            int at = offset;
            int end = -1;
            for (int jumps = 0; ; )
            {
                byte length = message[at];
                if (length == 0)
                {
                    at++;
                    break;
                }
                if ((length & 0xC0) == 0xC0)
                {
                    if (end < 0)
                    {
                        end = at + 2;
                    }
                    if (++jumps > 64)
                    {
                        throw new IndexOutOfRangeException();   // a pointer loop
                    }
                    at = ((length & 0x3F) << 8) | message[at + 1];
                    continue;
                }
                labels.Add(Encoding.UTF8.GetString(message, at + 1, length));
                at += 1 + length;
            }
            offset = end >= 0 ? end : at;
            return string.Join(".", labels);
        }

        private static int ReadUInt16(byte[] message, int offset) => (message[offset] << 8) | message[offset + 1];

        private static void WriteUInt16(List<byte> bytes, ushort value)
        {
            bytes.Add((byte)(value >> 8));
            bytes.Add((byte)value);
        }
    }
}
