using System;
using System.IO;
using System.Net;
using BruTile;
using BruTile.Cache;

namespace Zennorio.Gps
{
    /// <summary>
    /// Map tiles over HTTP: "{z}/{x}/{y}" in the URL are replaced with level, column and row. Tiles
    /// are taken from the persistent cache when there, and stored in it after a download. A server
    /// that refuses this client (403 Forbidden, 429 Too Many Requests) gives <see cref="XBlockedException"/>.
    /// </summary>
    public class HttpTileSource : ITileSource
    {
        private readonly string urlFormatter;
        private readonly IPersistentCache<byte[]> persistentCache;
        private readonly string userAgent;

        public HttpTileSource(ITileSchema tileSchema, string urlFormatter, string name = null, IPersistentCache<byte[]> persistentCache = null, Attribution attribution = null, string userAgent = null)
        {
            Schema = tileSchema;
            this.urlFormatter = urlFormatter;
            Name = name;
            this.persistentCache = persistentCache;
            Attribution = attribution;
            this.userAgent = userAgent;
        }

        public ITileSchema Schema { get; }
        public string Name { get; }
        public Attribution Attribution { get; }

        public byte[] GetTile(TileInfo tileInfo)
        {
            var index = tileInfo.Index;
            // A cached tile is returned without any request.
            var cached = persistentCache?.Find(index);
            if (cached != null)
                return cached;

            // Invariant culture, so the numbers are written the same under every system culture.
            // The placeholders are replaced literally.
            string url = urlFormatter
                .Replace("{z}", index.Level.ToString(System.Globalization.CultureInfo.InvariantCulture))
                .Replace("{x}", index.Col.ToString(System.Globalization.CultureInfo.InvariantCulture))
                .Replace("{y}", index.Row.ToString(System.Globalization.CultureInfo.InvariantCulture));

            var request = (HttpWebRequest)WebRequest.Create(url);
            if (!string.IsNullOrEmpty(userAgent))
                request.UserAgent = userAgent;
            // 15 seconds. A timeout, or any refusal other than 403 or 429, leaves this method as
            // the WebException itself.
            request.Timeout = 15000;

            byte[] tile;
            try
            {
                using (var response = request.GetResponse())
                using (var stream = response.GetResponseStream())
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    tile = memory.ToArray();
                }
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse response
                && (response.StatusCode == HttpStatusCode.Forbidden || (int)response.StatusCode == 429))
            {
                throw new XBlockedException(string.Format("The tile server refused the request ({0}: {1})", (int)response.StatusCode, response.StatusDescription), ex);
            }

            // Only a complete download reaches the cache; every failure has thrown before this.
            persistentCache?.Add(index, tile);
            return tile;
        }

        public class XBlockedException : Exception
        {
            public XBlockedException(string message, Exception innerException)
                : base(message, innerException)
            {
            }
        }
    }
}
