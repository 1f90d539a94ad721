// Stand-in for the SharpMap map renderer (Map, MapBox, TileAsyncLayer, VectorLayer, GeometryProvider)
// as the GPS form uses it: a control that draws the tiles of its background layers at the current
// zoom and centre (Web Mercator metres), draws the points of its vector layers as markers, pans
// with the mouse and converts pixels to world coordinates. Tile errors go to the Common.Logging log
// ("GetTileOnThread Exception"), where the program picks them up.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using BruTile;
using GeoAPI.Geometries;
using SharpMap.Data.Providers;
using SharpMap.Layers;

namespace SharpMap
{
    public class PointGeometry : IGeometry
    {
        public PointGeometry(Coordinate coordinate)
        {
            Coordinate = coordinate;
        }

        public Coordinate Coordinate { get; }
    }

    public class GeometryFactory
    {
        public IGeometry CreatePoint(Coordinate coordinate) => new PointGeometry(coordinate);
    }

    public class Map
    {
        public Coordinate Center { get; set; } = new Coordinate(0, 0);
        public double MinimumZoom { get; set; }
        public double MaximumZoom { get; set; } = double.MaxValue;

        private double zoom = 1;
        /// <summary>The visible width in world units, kept between MinimumZoom and MaximumZoom.</summary>
        public double Zoom
        {
            get => zoom;
            set => zoom = Math.Max(MinimumZoom, Math.Min(MaximumZoom, value));
        }

        public Size Size { get; set; } = new Size(1, 1);
        public Collection<ILayer> BackgroundLayer { get; } = new Collection<ILayer>();
        public Collection<ILayer> Layers { get; } = new Collection<ILayer>();
        public GeometryFactory Factory { get; } = new GeometryFactory();

        public double PixelSize => Zoom / Math.Max(1, Size.Width);

        /// <summary>
        /// No rotation is applied here, whereas SharpMap's Map also runs the conversion through its
        /// MapTransform.
        /// </summary>
        public Coordinate ImageToWorld(PointF p)
            => new Coordinate(Center.X + (p.X - Size.Width / 2.0) * PixelSize, Center.Y - (p.Y - Size.Height / 2.0) * PixelSize);

        public PointF WorldToImage(Coordinate c)
            => new PointF((float)((c.X - Center.X) / PixelSize + Size.Width / 2.0), (float)(Size.Height / 2.0 - (c.Y - Center.Y) / PixelSize));
    }
}

namespace SharpMap.Layers
{
    public interface ILayer
    {
        string LayerName { get; }
    }

    public class TileAsyncLayer : ILayer
    {
        private static readonly Common.Logging.ILog log = Common.Logging.LogManager.GetLogger(typeof(TileAsyncLayer));
        private readonly ConcurrentDictionary<TileIndex, Image> tiles = new ConcurrentDictionary<TileIndex, Image>();

        public TileAsyncLayer(ITileSource tileSource, string layerName)
        {
            TileSource = tileSource;
            LayerName = layerName;
        }

        public ITileSource TileSource { get; }
        public string LayerName { get; }

        /// <summary>Draws the tiles that are loaded; starts loading the others and calls back when one arrives.</summary>
        internal void Render(Graphics g, Map map, Action tileArrived)
        {
            var schema = TileSource.Schema;
            double worldSize = schema.WorldSize;
            int level = (int)Math.Round(Math.Log(worldSize / (map.PixelSize * schema.TileSize), 2));
            level = Math.Max(schema.MinZoom, Math.Min(schema.MaxZoom, level));
            int count = 1 << level;
            double tileWorld = worldSize / count;

            var topLeft = map.ImageToWorld(new PointF(0, 0));
            var bottomRight = map.ImageToWorld(new PointF(map.Size.Width, map.Size.Height));
            int col0 = (int)Math.Floor((topLeft.X + worldSize / 2) / tileWorld), col1 = (int)Math.Floor((bottomRight.X + worldSize / 2) / tileWorld);
            int row0 = (int)Math.Floor((worldSize / 2 - topLeft.Y) / tileWorld), row1 = (int)Math.Floor((worldSize / 2 - bottomRight.Y) / tileWorld);
            for (int col = Math.Max(0, col0); col <= Math.Min(count - 1, col1); col++)
            {
                for (int row = Math.Max(0, row0); row <= Math.Min(count - 1, row1); row++)
                {
                    var index = new TileIndex(col, row, level);
                    var p0 = map.WorldToImage(new Coordinate(col * tileWorld - worldSize / 2, worldSize / 2 - row * tileWorld));
                    var p1 = map.WorldToImage(new Coordinate((col + 1) * tileWorld - worldSize / 2, worldSize / 2 - (row + 1) * tileWorld));
                    if (tiles.TryGetValue(index, out var image))
                    {
                        if (image != null)
                            g.DrawImage(image, new RectangleF(p0.X, p0.Y, p1.X - p0.X, p1.Y - p0.Y));
                    }
                    else if (tiles.TryAdd(index, null))
                    {
                        Task.Run(() => Load(index, tileArrived));
                    }
                }
            }
        }

        private void Load(TileIndex index, Action tileArrived)
        {
            try
            {
                var bytes = TileSource.GetTile(new TileInfo { Index = index });
                if (bytes == null) return;
                tiles[index] = Image.FromStream(new MemoryStream(bytes));
                tileArrived();
            }
            catch (Exception ex)
            {
                // tried again on a later paint
                tiles.TryRemove(index, out _);
                log.Error("GetTileOnThread Exception", ex);
            }
        }
    }

    public class VectorLayer : ILayer
    {
        public VectorLayer(string layerName)
        {
            LayerName = layerName;
        }

        public string LayerName { get; }
        public GeometryProvider DataSource { get; set; }
    }
}

namespace SharpMap.Data.Providers
{
    public class GeometryProvider
    {
        public GeometryProvider(List<IGeometry> geometries)
        {
            Geometries = geometries;
        }

        public IList<IGeometry> Geometries { get; }
    }
}

namespace SharpMap.Forms
{
    public class MapBox : Control
    {
        /// <summary>
        /// Only None and Pan exist here; SharpMap's MapBox.Tools also offers zoom and query tools,
        /// among others.
        /// </summary>
        public enum Tools
        {
            None,
            Pan
        }

        public delegate void MouseEventHandler(Coordinate worldPos, System.Windows.Forms.MouseEventArgs imagePos);

        private Point? dragStart;
        private Coordinate dragCenter;
        private bool dragged;

        public MapBox()
        {
            DoubleBuffered = true;
            BackColor = Color.White;
        }

        public Map Map { get; } = new Map();
        /// <summary>
        /// Stored but never read, so no rendering progress is ever shown.
        /// </summary>
        public bool ShowProgressUpdate { get; set; }
        public Tools ActiveTool { get; set; }
        /// <summary>
        /// Stored but never read: a click never moves the centre here, whereas SharpMap's MapBox
        /// pans to the clicked point when this is true.
        /// </summary>
        public bool PanOnClick { get; set; } = true;

        public event MouseEventHandler MouseDrag;

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            Map.Size = new Size(Math.Max(1, Width), Math.Max(1, Height));
            Invalidate();
        }

        /// <summary>
        /// The layers are drawn straight onto the paint graphics on the UI thread, whereas
        /// SharpMap's MapBox renders the map to an image in the background and paints that image.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Map.Size = new Size(Math.Max(1, Width), Math.Max(1, Height));
            foreach (var layer in Map.BackgroundLayer)
                (layer as TileAsyncLayer)?.Render(e.Graphics, Map, () => { if (IsHandleCreated && !IsDisposed) BeginInvoke((Action)Invalidate); });
            foreach (var layer in Map.Layers)
            {
                if (!(layer is VectorLayer vectorLayer) || vectorLayer.DataSource == null) continue;
                foreach (var geometry in vectorLayer.DataSource.Geometries)
                {
                    if (geometry?.Coordinate == null) continue;
                    var p = Map.WorldToImage(geometry.Coordinate);
                    // Every point gets the same red dot 10 pixels across, since this VectorLayer
                    // has no Style, unlike SharpMap's.
                    e.Graphics.FillEllipse(Brushes.Red, p.X - 5, p.Y - 5, 10, 10);
                }
            }
        }

        public override void Refresh()
        {
            Invalidate();
            base.Refresh();
        }

        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (ActiveTool == Tools.Pan && e.Button == MouseButtons.Left)
            {
                dragStart = e.Location;
                dragCenter = Map.Center;
                dragged = false;
            }
        }

        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragStart == null) return;
            int dx = e.X - dragStart.Value.X, dy = e.Y - dragStart.Value.Y;
            if (!dragged && Math.Abs(dx) + Math.Abs(dy) < 3) return;
            dragged = true;
            Map.Center = new Coordinate(dragCenter.X - dx * Map.PixelSize, dragCenter.Y + dy * Map.PixelSize);
            MouseDrag?.Invoke(Map.ImageToWorld(e.Location), e);
            Invalidate();
        }

        protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
            dragStart = null;
            base.OnMouseUp(e);
        }
    }
}
