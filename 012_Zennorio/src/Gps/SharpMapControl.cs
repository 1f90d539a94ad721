/*
 * A map control that shows web map tiles behind a one-point marker layer. The constructor sets the
 * zoom range, adds the tile layer as background and the marker layer on top, then wires the mouse
 * handlers. A click places the marker through SetMarkerLocation and raises MarkerPositionChanged.
 * The ignoreNextClick flag, set by a drag, makes the click that ends a pan leave the marker where
 * it is. Zoom and RelativeZoom change Map.Zoom, which SharpMap treats as the visible map width in
 * world units (metres here).
 */
using System;
using System.Collections.Generic;
using BruTile.Cache;
using BruTile.Predefined;
using GeoAPI.Geometries;
using SharpMap.Data.Providers;
using SharpMap.Forms;
using SharpMap.Layers;

namespace Zennorio.Gps
{
    /// <summary>
    /// A <see cref="MapBox"/> component that works with <see cref="HttpTileSource"/>.
    /// </summary>
    public class SharpMapControl : MapBox
    {
        private readonly GeometryProvider markerGeometryProvider;

        public SharpMapControl(string mapTileCacheDirPath)
        {
            ShowProgressUpdate = true;
            ActiveTool = Tools.Pan;
            PanOnClick = false;
            // The width range is 100 m to 40,000,000 m. Starting at the maximum opens on the
            // widest view.
            Map.MinimumZoom = 100;
            Map.MaximumZoom = 40000000;
            Map.Zoom = Map.MaximumZoom; // default zoom

            // The invariant format keeps the version text in the user agent independent of the
            // current culture.
            var userAgent = FormattableString.Invariant($"ZennorioArborSonic3D/{Program.AppVersion} (+https://vendor-site.example; contact: office@vendor-site.example)");

            // The tile URL can be overridden through the setting at /Services/MapTileUrl. Tiles
            // cover levels 0 to 18, and a disk cache of png files is used only when a cache
            // directory path is given; otherwise every tile is fetched from the network.
            var osmLayer = new TileAsyncLayer(new HttpTileSource(new GlobalSphericalMercator(0, 18), Program.AppSettings.ReadString("/Services/MapTileUrl", "https://tile.openstreetmap.org/{z}/{x}/{y}.png"), name: KnownTileSource.OpenStreetMap.ToString(), persistentCache: string.IsNullOrEmpty(mapTileCacheDirPath) ? null : new FileCache(mapTileCacheDirPath, "png"),
                    attribution: new BruTile.Attribution("© OpenStreetMap contributors", "https://www.openstreetmap.org/copyright"), userAgent: userAgent), "TileLayer");
            Map.BackgroundLayer.Add(osmLayer);

            // Add marker to map
            var markersLayer = new VectorLayer("ClickMarkerLayer");

            // The provider's geometry list is the marker's only storage; SetMarkerLocation
            // replaces its contents.
            markerGeometryProvider = new GeometryProvider(new List<IGeometry>());
            markersLayer.DataSource = markerGeometryProvider;
            
            Map.Layers.Add(markersLayer);

            Refresh();
            UpdateStyles();

            MouseDrag += OnMouseDrag;
            MouseClick += OnMouseClick;
        }

        private void OnMouseDrag(Coordinate worldPos, System.Windows.Forms.MouseEventArgs imagePos)
        {
            // mouse is not on working area
            if (!IsHandleCreated || IsDisposed)
            {
                return;
            }

            // Marks the drag so the click event that ends it is swallowed in OnMouseClick.
            ignoreNextClick = true;
        }

        private bool ignoreNextClick;
        private void OnMouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // mouse is not on working area
            if (!IsHandleCreated || IsDisposed)
            {
                return;
            }

            // necessary for MouseDrag
            if (ignoreNextClick)
            {
                // Clearing the flag means only one click is skipped per drag.
                ignoreNextClick = false;
                return;
            }
            
            // make sure users clicks the marker and not dragging it
            var click = new System.Drawing.PointF(e.X, e.Y);
            // The pixel position is converted to map metres before it is stored as the marker
            // position.
            Coordinate worldPos = Map.ImageToWorld(click);
            SetMarkerLocation(worldPos, raiseEvent: true);
        }

        /// <summary>
        /// Moves the marker to a new position.
        /// </summary>
        /// <param name="newMarkerPosition">new position of the marker</param>
        /// <param name="raiseEvent">should trigger event <see cref="MarkerPositionChanged"/></param>
        public void SetMarkerLocation(Coordinate newMarkerPosition, bool raiseEvent)
        {
            if (IsDisposed)
            {
                return;
            }
            // Callers on other threads get the update queued to the UI thread. On the UI thread it
            // runs at once, so the event fires before this method returns.
            BeginInvokeIfRequired(new System.Action(symbolLocationUpdate));
            void symbolLocationUpdate()
            {
                // Checked again because the control can be disposed between queuing the update and
                // running it.
                if (IsDisposed)
                {
                    return;
                }

                // Clearing first keeps at most one marker on the map.
                markerGeometryProvider.Geometries.Clear();
                markerGeometryProvider.Geometries.Add(Map.Factory.CreatePoint(newMarkerPosition));
                Refresh();

                if (raiseEvent)
                {
                    // Raised after the redraw, with the position in Mercator metres;
                    // MapHelper.ToGps can turn it back into GPS.
                    MarkerPositionChanged?.Invoke(this, newMarkerPosition);
                }
            }
        }

        private void BeginInvokeIfRequired(Action action)
        {
            if (InvokeRequired)
            {
                BeginInvoke(action);
            }
            else
            {
                action();
            }
        }

        public event EventHandler<Coordinate> MarkerPositionChanged;

        public ZoomLevel Zoom
        {
            set
            {
                if (IsDisposed)
                {
                    return;
                }

                double scale;
                switch (value)
                {
                    case ZoomLevel.Default:
                        scale = 2360;
                        break;

                    case ZoomLevel.Country:
                        scale = 780000;
                        break;

                    case ZoomLevel.World:
                        scale = Map.MaximumZoom;
                        break;

                    default:
                        throw new ArgumentException();
                }

                // The chosen value is a map width; for example ZoomLevel.Country sets 780000. Any
                // enum value without a case throws ArgumentException before the map changes.
                Map.Zoom = scale;
            }
        }
        public void RelativeZoom(bool zoomIn)
        {
            double relativeScaleFactor = zoomIn ? 0.5 : 2.0;
            // Zooming in halves the visible width and zooming out doubles it, e.g. 2360 becomes
            // 1180 or 4720.
            Map.Zoom *= relativeScaleFactor;
        }
            
    }
}
