// Stand-in for the BruTile library (tile schemas, tile sources and the tile file cache) as the GPS
// map uses it: the Web Mercator schema of the OpenStreetMap tiles, the tile source interface that
// the program's HttpTileSource implements, and a file cache of tiles.
using System;
using System.Globalization;
using System.IO;

namespace BruTile
{
    public class Attribution
    {
        public Attribution(string text = null, string url = null)
        {
            Text = text;
            Url = url;
        }

        public string Text { get; }
        public string Url { get; }
    }

    public struct TileIndex
    {
        public TileIndex(int col, int row, int level)
        {
            Col = col;
            Row = row;
            Level = level;
        }

        public int Col { get; }
        public int Row { get; }
        public int Level { get; }
    }

    public class TileInfo
    {
        public TileIndex Index { get; set; }
    }

    public interface ITileSchema
    {
        int MinZoom { get; }
        int MaxZoom { get; }
        /// <summary>Side of the square world in projection units, centred on 0,0.</summary>
        double WorldSize { get; }
        int TileSize { get; }
    }

    public interface ITileSource
    {
        byte[] GetTile(TileInfo tileInfo);
        ITileSchema Schema { get; }
        string Name { get; }
        Attribution Attribution { get; }
    }
}

namespace BruTile.Predefined
{
    public enum KnownTileSource
    {
        OpenStreetMap
    }

    /// <summary>Web (Google) Mercator tiles: level z has 2^z by 2^z tiles of 256 pixels, row 0 at the north.</summary>
    public class GlobalSphericalMercator : ITileSchema
    {
        public GlobalSphericalMercator(int minZoomLevel, int maxZoomLevel)
        {
            MinZoom = minZoomLevel;
            MaxZoom = maxZoomLevel;
        }

        public int MinZoom { get; }
        public int MaxZoom { get; }
        public double WorldSize => 2 * 20037508.342789244;
        public int TileSize => 256;
    }
}

namespace BruTile.Cache
{
    public interface IPersistentCache<T>
    {
        void Add(TileIndex index, T tile);
        T Find(TileIndex index);
    }

    /// <summary>Tiles as files: &lt;dir&gt;\&lt;level&gt;\&lt;col&gt;\&lt;row&gt;.&lt;ext&gt;.</summary>
    public class FileCache : IPersistentCache<byte[]>
    {
        private readonly string directory;
        private readonly string format;

        public FileCache(string directory, string format)
        {
            this.directory = directory;
            this.format = format;
        }

        private string GetFilePath(TileIndex index)
            => Path.Combine(directory, index.Level.ToString(CultureInfo.InvariantCulture), index.Col.ToString(CultureInfo.InvariantCulture), index.Row.ToString(CultureInfo.InvariantCulture) + "." + format);

        public void Add(TileIndex index, byte[] tile)
        {
            string path = GetFilePath(index);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, tile);
        }

        public byte[] Find(TileIndex index)
        {
            string path = GetFilePath(index);
            try
            {
                return File.Exists(path) ? File.ReadAllBytes(path) : null;
            }
            catch (IOException)
            {
                return null;
            }
        }
    }
}
