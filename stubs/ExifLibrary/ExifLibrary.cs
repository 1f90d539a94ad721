// Stand-in for the ExifLibrary package (ImageFile, ExifTag, ExifProperty, NotValidImageFileException):
// reads the Exif (APP1, TIFF) block of a JPEG into tags of IFD0, the Exif IFD and the GPS IFD, lets the
// caller set tags, and writes the JPEG back with a new Exif block (little-endian TIFF; the thumbnail IFD
// and the interoperability IFD are not written back).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace ExifLibrary
{
    /// <summary>A tag: its IFD (0 = IFD0, 1 = Exif, 2 = GPS) times 65536 plus the TIFF tag id.</summary>
    public enum ExifTag
    {
        Orientation = 0x0112,
        XResolution = 0x011A,
        YResolution = 0x011B,
        ResolutionUnit = 0x0128,
        DateTime = 0x0132,
        UserComment = 0x10000 + 0x9286,
        GPSLatitudeRef = 0x20000 + 1,
        GPSLatitude = 0x20000 + 2,
        GPSLongitudeRef = 0x20000 + 3,
        GPSLongitude = 0x20000 + 4,
        GPSAltitudeRef = 0x20000 + 5,
        GPSAltitude = 0x20000 + 6,
    }

    public class NotValidImageFileException : Exception
    {
        public NotValidImageFileException() : base("Not a valid JPEG file.") { }
    }

    /// <summary>One tag with its TIFF type, count and value bytes (little-endian).</summary>
    public class ExifProperty
    {
        internal const ushort BYTE = 1, ASCII = 2, SHORT = 3, LONG = 4, RATIONAL = 5, UNDEFINED = 7, SLONG = 9, SRATIONAL = 10;

        internal ExifProperty(ExifTag tag, ushort type, uint count, byte[] data)
        {
            Tag = tag;
            Type = type;
            Count = count;
            Data = data;
        }

        public ExifTag Tag { get; }
        internal ushort Type { get; }
        internal uint Count { get; }
        internal byte[] Data { get; }

        internal static int ElementSize(ushort type)
        {
            switch (type)
            {
                case SHORT: case 8: return 2;
                case LONG: case SLONG: case 11: return 4;
                case RATIONAL: case SRATIONAL: case 12: return 8;
                default: return 1;
            }
        }

        public override string ToString()
        {
            switch (Type)
            {
                case ASCII:
                    return Encoding.ASCII.GetString(Data).TrimEnd('\0');
                case UNDEFINED:
                    if (Tag == ExifTag.UserComment && Data.Length >= 8)
                    {
                        var charset = Encoding.ASCII.GetString(Data, 0, 8).TrimEnd('\0');
                        var encoding = charset == "UNICODE" ? Encoding.Unicode : Encoding.ASCII;
                        return encoding.GetString(Data, 8, Data.Length - 8).TrimEnd('\0');
                    }
                    return BitConverter.ToString(Data);
                case SHORT:
                    return string.Join(" ", Enumerable.Range(0, (int)Count).Select(i => BitConverter.ToUInt16(Data, i * 2).ToString(CultureInfo.InvariantCulture)));
                case LONG:
                    return string.Join(" ", Enumerable.Range(0, (int)Count).Select(i => BitConverter.ToUInt32(Data, i * 4).ToString(CultureInfo.InvariantCulture)));
                case RATIONAL:
                    return string.Join(" ", Enumerable.Range(0, (int)Count).Select(i =>
                    {
                        uint num = BitConverter.ToUInt32(Data, i * 8), den = BitConverter.ToUInt32(Data, i * 8 + 4);
                        return (den == 0 ? 0d : (double)num / den).ToString(CultureInfo.InvariantCulture);
                    }));
                default:
                    return string.Join(" ", Data.Select(b => b.ToString(CultureInfo.InvariantCulture)));
            }
        }
    }

    public class ExifPropertyCollection : IEnumerable<ExifProperty>
    {
        private readonly List<ExifProperty> items = new List<ExifProperty>();

        public void Set(ExifProperty property)
        {
            int index = items.FindIndex(p => p.Tag == property.Tag);
            if (index >= 0) items[index] = property;
            else items.Add(property);
        }

        public void Set(ExifTag tag, DateTime value)
            => Set(tag, value.ToString("yyyy:MM:dd HH:mm:ss", CultureInfo.InvariantCulture));

        public void Set(ExifTag tag, string value)
        {
            if (tag == ExifTag.UserComment)
            {
                var data = Encoding.ASCII.GetBytes("ASCII\0\0\0").Concat(Encoding.ASCII.GetBytes(value)).ToArray();
                Set(new ExifProperty(tag, ExifProperty.UNDEFINED, (uint)data.Length, data));
                return;
            }
            var ascii = Encoding.ASCII.GetBytes(value + "\0");
            Set(new ExifProperty(tag, ExifProperty.ASCII, (uint)ascii.Length, ascii));
        }

        public void Set(ExifTag tag, int value)
        {
            if (tag == ExifTag.GPSAltitudeRef)
                Set(new ExifProperty(tag, ExifProperty.BYTE, 1, new[] { (byte)value }));
            else
                Set(new ExifProperty(tag, ExifProperty.SHORT, 1, BitConverter.GetBytes((ushort)value)));
        }

        public void Set(ExifTag tag, double value)
            => Set(new ExifProperty(tag, ExifProperty.RATIONAL, 1, Rational(value)));

        /// <summary>Degrees, minutes and seconds as three rationals (GPS latitude or longitude).</summary>
        public void Set(ExifTag tag, int degrees, int minutes, float seconds)
        {
            var data = Rational(degrees).Concat(Rational(minutes)).Concat(Rational(seconds)).ToArray();
            Set(new ExifProperty(tag, ExifProperty.RATIONAL, 3, data));
        }

        private static byte[] Rational(double value)
        {
            uint den = value == Math.Floor(value) ? 1u : 10000u;
            uint num = (uint)Math.Round(value * den);
            return BitConverter.GetBytes(num).Concat(BitConverter.GetBytes(den)).ToArray();
        }

        internal void Add(ExifProperty property) => Set(property);

        public IEnumerator<ExifProperty> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class ImageFile
    {
        private static readonly byte[] ExifHeader = { (byte)'E', (byte)'x', (byte)'i', (byte)'f', 0, 0 };
        private const ushort ExifIfdPointer = 0x8769, GpsIfdPointer = 0x8825, InteropIfdPointer = 0xA005;

        // the segments before the scan (marker and body), without SOI and without the old Exif APP1
        private readonly List<(byte marker, byte[] body)> segments = new List<(byte, byte[])>();
        private byte[] scanAndRest;

        public ExifPropertyCollection Properties { get; } = new ExifPropertyCollection();

        public static ImageFile FromStream(Stream stream)
        {
            var bytes = new MemoryStream();
            stream.CopyTo(bytes);
            var data = bytes.ToArray();
            if (data.Length < 4 || data[0] != 0xFF || data[1] != 0xD8)
                throw new NotValidImageFileException();

            var image = new ImageFile();
            int pos = 2;
            while (true)
            {
                if (pos + 4 > data.Length || data[pos] != 0xFF)
                    throw new NotValidImageFileException();
                byte marker = data[pos + 1];
                if (marker == 0xDA || marker == 0xD9)
                {
                    image.scanAndRest = data.Skip(pos).ToArray();
                    break;
                }
                int length = (data[pos + 2] << 8) | data[pos + 3];
                if (length < 2 || pos + 2 + length > data.Length)
                    throw new NotValidImageFileException();
                var body = new byte[length - 2];
                Array.Copy(data, pos + 4, body, 0, body.Length);
                if (marker == 0xE1 && body.Length >= 6 && body.Take(6).SequenceEqual(ExifHeader))
                    image.ReadTiff(body, 6);
                else
                    image.segments.Add((marker, body));
                pos += 2 + length;
            }
            return image;
        }

        private void ReadTiff(byte[] data, int tiff)
        {
            bool little = data[tiff] == (byte)'I';
            uint ifd0 = ReadUInt32(data, tiff + 4, little);
            var pointers = ReadIfd(data, tiff, ifd0, 0, little);
            // Only the Exif and GPS pointers are followed, and the next-IFD offset after IFD0 is
            // never read, so thumbnail (IFD1) and interoperability tags never reach Properties;
            // the ExifLibrary package reads those IFDs too.
            foreach (var (tag, offset) in pointers)
            {
                if (tag == ExifIfdPointer) ReadIfd(data, tiff, offset, 1, little);
                if (tag == GpsIfdPointer) ReadIfd(data, tiff, offset, 2, little);
            }
        }

        private List<(ushort, uint)> ReadIfd(byte[] data, int tiff, uint offset, int ifd, bool little)
        {
            var pointers = new List<(ushort, uint)>();
            int pos = tiff + (int)offset;
            if (pos + 2 > data.Length) return pointers;
            int count = ReadUInt16(data, pos, little);
            for (int i = 0; i < count; i++)
            {
                int entry = pos + 2 + i * 12;
                if (entry + 12 > data.Length) break;
                ushort id = ReadUInt16(data, entry, little);
                ushort type = ReadUInt16(data, entry + 2, little);
                uint n = ReadUInt32(data, entry + 4, little);
                if (id == ExifIfdPointer || id == GpsIfdPointer || id == InteropIfdPointer)
                {
                    pointers.Add((id, ReadUInt32(data, entry + 8, little)));
                    continue;
                }
                int size = ExifProperty.ElementSize(type);
                long total = (long)size * n;
                int valuePos = total <= 4 ? entry + 8 : tiff + (int)ReadUInt32(data, entry + 8, little);
                if (valuePos < 0 || valuePos + total > data.Length) continue;
                var value = new byte[total];
                Array.Copy(data, valuePos, value, 0, total);
                if (!little && size > 1)
                {
                    // to little-endian, element by element (a rational is two 4-byte numbers)
                    int part = size == 8 ? 4 : size;
                    for (int p = 0; p < value.Length; p += part) Array.Reverse(value, p, part);
                }
                Properties.Add(new ExifProperty((ExifTag)(ifd * 0x10000 + id), type, n, value));
            }
            return pointers;
        }

        public void Save(Stream stream)
        {
            var app1 = ExifHeader.Concat(WriteTiff()).ToArray();
            stream.WriteByte(0xFF);
            stream.WriteByte(0xD8);
            // the JFIF APP0 stays first, the Exif block follows it
            int i = 0;
            if (segments.Count > 0 && segments[0].marker == 0xE0)
                WriteSegment(stream, segments[i++]);
            WriteSegment(stream, (0xE1, app1));
            for (; i < segments.Count; i++)
                WriteSegment(stream, segments[i]);
            stream.Write(scanAndRest, 0, scanAndRest.Length);
            stream.Flush();
        }

        private static void WriteSegment(Stream stream, (byte marker, byte[] body) segment)
        {
            int length = segment.body.Length + 2;
            stream.WriteByte(0xFF);
            stream.WriteByte(segment.marker);
            stream.WriteByte((byte)(length >> 8));
            stream.WriteByte((byte)length);
            stream.Write(segment.body, 0, segment.body.Length);
        }

        private byte[] WriteTiff()
        {
            var ifds = Enumerable.Range(0, 3).Select(ifd => Properties.Where(p => (int)p.Tag >> 16 == ifd)
                .Select(p => ((ushort)((int)p.Tag & 0xFFFF), p.Type, p.Count, p.Data)).ToList()).ToArray();
            bool hasExif = ifds[1].Count > 0, hasGps = ifds[2].Count > 0;
            // pointer entries get their offsets once the sizes are known
            if (hasExif) ifds[0].Add((ExifIfdPointer, ExifProperty.LONG, 1u, new byte[4]));
            if (hasGps) ifds[0].Add((GpsIfdPointer, ExifProperty.LONG, 1u, new byte[4]));

            var ifdSize = ifds.Select(l => l.Count == 0 ? 0 : 2 + l.Count * 12 + 4 + l.Sum(e => e.Item4.Length > 4 ? (e.Item4.Length + 1) & ~1 : 0)).ToArray();
            uint ifd0 = 8, exif = ifd0 + (uint)ifdSize[0], gps = exif + (uint)ifdSize[1];
            for (int k = 0; k < ifds[0].Count; k++)
            {
                if (ifds[0][k].Item1 == ExifIfdPointer) ifds[0][k] = (ExifIfdPointer, ExifProperty.LONG, 1u, BitConverter.GetBytes(exif));
                if (ifds[0][k].Item1 == GpsIfdPointer) ifds[0][k] = (GpsIfdPointer, ExifProperty.LONG, 1u, BitConverter.GetBytes(gps));
            }

            var output = new MemoryStream();
            var writer = new BinaryWriter(output);
            writer.Write((byte)'I'); writer.Write((byte)'I'); writer.Write((ushort)42); writer.Write(ifd0);
            uint[] starts = { ifd0, exif, gps };
            for (int ifd = 0; ifd < 3; ifd++)
            {
                var entries = ifds[ifd].OrderBy(e => e.Item1).ToList();
                if (entries.Count == 0) continue;
                uint dataPos = starts[ifd] + 2 + (uint)entries.Count * 12 + 4;
                var extra = new MemoryStream();
                writer.Write((ushort)entries.Count);
                foreach (var (id, type, count, data) in entries)
                {
                    writer.Write(id); writer.Write(type); writer.Write(count);
                    if (data.Length <= 4)
                    {
                        writer.Write(data);
                        writer.Write(new byte[4 - data.Length]);
                    }
                    else
                    {
                        writer.Write(dataPos + (uint)extra.Length);
                        extra.Write(data, 0, data.Length);
                        if ((data.Length & 1) == 1) extra.WriteByte(0);
                    }
                }
                writer.Write(0u); // no next IFD
                writer.Write(extra.ToArray());
            }
            writer.Flush();
            return output.ToArray();
        }

        private static ushort ReadUInt16(byte[] data, int pos, bool little)
            => little ? (ushort)(data[pos] | data[pos + 1] << 8) : (ushort)(data[pos] << 8 | data[pos + 1]);

        private static uint ReadUInt32(byte[] data, int pos, bool little)
            => little
                ? (uint)(data[pos] | data[pos + 1] << 8 | data[pos + 2] << 16 | data[pos + 3] << 24)
                : (uint)(data[pos] << 24 | data[pos + 1] << 16 | data[pos + 2] << 8 | data[pos + 3]);
    }
}
