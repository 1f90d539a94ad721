/*
 * Binds a spatial content object to a Windows Forms editor control and a rendered plane stage.
 * Through them the user edits the plane height and sensor positions, turns a compass to set the
 * angle to north, drags sensors on the plane and exports a picture of the stage. The constructor
 * builds the control, loads plane and sensor values into it, and then creates the stage, which
 * needs the control's renderer. Assigning Data subscribes to the content's change events and
 * reloads everything. Edits go back through the Save methods, at once when AutoApplyChanges is set
 * or later through ApplyChanges, while busy counters keep control and content change events from
 * echoing into each other.
 */
using Zennorio.ArborSonic3D.Utils;
using Zennorio.F3DModel;
using Zennorio.Gui;
using Zennorio.Log;
using Zennorio.Model;
using Zennorio.Model.Math;
using Zennorio.Model.Units;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Translation;
using Zennorio.View;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Zennorio.Content
{
    /// <summary>
    /// Implements the editor contract for one content type plus its own dispose pattern with a
    /// Disposing event. It creates the control it shows and disposes it.
    /// </summary>
    public class OuterExtSpatialContentEditor : IDataEditor<OuterExtSpatialContent>, IEditor, IDisposableObject, IDisposable
    {
        /// <summary>
        /// Throws on a null registry, but the services are fetched from it without null checks. No
        /// content is set yet, so the two loads put the control into its empty state: height 0 and
        /// read-only, no sensor positions and editable.
        /// </summary>
        public OuterExtSpatialContentEditor(IRegistry registry, ProjectOptions currentProjectOptions)
        {
            this.registry = registry ?? throw new ArgumentNullException(nameof(registry));

            settings = this.registry.GetOne<IApplicationSettings>();
            translator = this.registry.GetPrefered<ITranslator>();
            unitsService = this.registry.GetPrefered<IUnitsService>();

            this.SetupGui(this.registry.GetOne<Sound.ISoundService>(), currentProjectOptions);
            LoadPlane();
            LoadSensorPositions();
            this.SetupSpatialStage(this.registry.GetOne<IFontRegistry>());
        }

        #region DisposableObject overrides

        public bool IsDisposed
        {
            get
            {
                return m_bIsDisposed;
            }
        }

        public event DisposingEventHandler Disposing;

        /// <summary>
        /// Notifies subscribers at most once, because the handler list is cleared after the call; a
        /// later dispose path raises nothing and the subscribers are released.
        /// </summary>
        protected void RaiseDisposing(bool bIsDisposeCall)
        {
            if (this.Disposing != null)
            {
                this.Disposing(this, new DisposingEventArgs(bIsDisposeCall));
                this.Disposing = null;
            }
        }

        /// <summary>
        /// The finalizer passes false, so only the Disposing event and the flag are handled and
        /// managed members are left alone.
        /// </summary>
        ~OuterExtSpatialContentEditor()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Runs once. Disposing is raised first. On an explicit Dispose, setting Data to null
        /// unsubscribes from the content and resets the control, and then the control is disposed.
        /// The flag is set last, so handlers that check IsDisposed during these steps still see a
        /// live object.
        /// </summary>
        protected virtual void Dispose(bool bIsDisposing)
        {
            if (!this.m_bIsDisposed)
            {
                this.RaiseDisposing(bIsDisposing);
                if (bIsDisposing)
                {
                    // Dispose of all watched objects.
                    this.Data = null;
                    if (this.gui != null && !this.gui.IsDisposed)
                        this.gui.Dispose();
                    this.gui = null;
                }

                this.m_bIsDisposed = true;
            }
        }

        #endregion

        /// <summary>
        /// Creates the stage, gives it raster fonts for the sensor labels, the north label and the
        /// compass angle labels, and hooks the compass and mouse events. Each font lookup falls
        /// back to NullRasterFont.Instance when the registry can't supply that font.
        /// </summary>
        private void SetupSpatialStage(IFontRegistry font_registry)
        {
            this.spatial_stage = new LayerSpatialStage();
            spatial_stage.SensorLabelFont = font_registry.TryGetRasterFont(new FontSpecification(new CharacterSet().Add(' ', 'ÿ'),
                                                                                                 "Arial",
                                                                                                 16,
                                                                                                 System.Drawing.FontStyle.Bold),
                                                                           NullRasterFont.Instance);

            this.spatial_stage.CompassStageSet.NorthLabel.Font = font_registry.TryGetRasterFont(new FontSpecification(new CharacterSet().Add(' ', 'ÿ'),
                                                                                                                      "Arial", 
                                                                                                                      12, 
                                                                                                                      System.Drawing.FontStyle.Bold),
                                                                                                NullRasterFont.Instance);

            // This set holds only the digits 1 to 9, then 0, the degree sign and minus, at size 10
            // with no style given.
            this.spatial_stage.CompassStageSet.AngleLabelFont = font_registry.TryGetRasterFont(new FontSpecification(new CharacterSet().Add('1', '9').Add('0').Add('°').Add('-'),
                                                                                                                      "Arial",
                                                                                                                      10),
                                                                                                NullRasterFont.Instance);
            this.spatial_stage.CompassStageSet.GrabberStateChanged += this.CompassGrabberStateChanged;
            this.spatial_stage.CompassStageSet.CompassAngleChanged += this.CompassAngleChanged;

            // Needs the control created by SetupGui, so this method must run after it.
            this.gui.Renderer.Stage = this.spatial_stage;

            this.spatial_stage.MouseDown += this.SpatialStage_MouseDown;
            this.spatial_stage.MouseMove += this.SpatialStage_MouseMove;
        }
        
        #region Compass
        
        /// <summary>
        /// Picks the cursor from the grabber state: a move cursor while it is held, a hand while it
        /// is hovered, and the default otherwise. Nothing changes when no live content is loaded.
        /// </summary>
        private void CompassGrabberStateChanged(object sender, EventArgs e)
        {
            if (this.content == null || this.content.IsDisposed)
                return;

            if (this.spatial_stage.CompassStageSet.IsGrabberHoldByMouse)
            {
                this.gui.Renderer.Cursor = Cursors.SizeAll;
                return;
            }

            if (this.spatial_stage.CompassStageSet.IsGrabberHot)
            {
                this.gui.Renderer.Cursor = Cursors.Hand;
                return;
            }

            this.gui.Renderer.Cursor = Cursors.Default;
        }

        /// <summary>
        /// Writes the new angle into the content, then pushes the content's current plane
        /// coordinates and the angle back to the stage, so the drawn sensors and grabber follow
        /// what the content holds.
        /// </summary>
        private void CompassAngleChanged(object sender, CompassStageSet.CompassAngleChangedEventArgs e)
        {
            if (this.content == null || this.content.IsDisposed)
                return;

            this.content.AngleToNorth.Value = e.NewAngle;
            this.spatial_stage.PlaneCoordinates = this.content.PlaneCoordinates.Value;
            this.spatial_stage.CompassStageSet.SetGrabberAngle(e.NewAngle);
        }

        #endregion
        #region Dragging sensors

        /// <summary>
        /// A click during a drag ends it: the right button puts the sensor back, and any other
        /// button drops it at the cursor and stores it. A click with no drag picks up the nearest
        /// sensor if it lies within the pick distance, and otherwise does nothing.
        /// </summary>
        private void SpatialStage_MouseDown(object sender, MouseEventArgs e)
        {
            if (this.IsDraggingSensor)
            {
                if (e.Button == MouseButtons.Right)
                {
                    this.CancelDraggingSensor();
                    return;
                }

                this.StopDraggingSensor(this.ToLayer2D_PlaneCoords(e));
                return;
            }

            var targetPlanePos = this.ToLayer2D_PlaneCoords(e);
            var closeSensorIndex = this.IndexOfCloseSensor(targetPlanePos, out var closestSensorPos);
            if (closeSensorIndex == -1)
                return;

            this.BeginDraggingSensor(closeSensorIndex, closestSensorPos);
        }

        /// <summary>
        /// During a drag only the drawn sensor moves (guiOnly), so the content is untouched until
        /// the drop. Without a drag, the sensor under the cursor is highlighted, or the highlight
        /// is cleared with -1.
        /// </summary>
        private void SpatialStage_MouseMove(object sender, MouseEventArgs e)
        {
            var currentPlanePos = this.ToLayer2D_PlaneCoords(e);

            if (this.IsDraggingSensor)
            {
                this.SetSensorPosition(this.draggedSensorIndex, currentPlanePos, guiOnly: true);
                return;
            }

            var closeSensorIndex = this.IndexOfCloseSensor(currentPlanePos, out _);
            this.spatial_stage.HighlightedPlaneCoordIndex = closeSensorIndex;
        }

        /// <summary>
        /// Returns the index of the sensor nearest to targetPos if it lies within
        /// GetCloseDistanceInCM, and -1 otherwise. It also returns -1 when the scheme isn't
        /// irregular or there are no coordinates. When -1 comes from the distance check,
        /// closestSensorPos still holds the nearest position. Example: sensors 3 and 8 away with a
        /// limit of 5 give the index of the one 3 away.
        /// </summary>
        private int IndexOfCloseSensor(Vector2D targetPos, out Vector2D closestSensorPos)
        {
            closestSensorPos = new Vector2D();
            var coords = this.GetIrregularSensorPlaneCoords();
            if (coords == null || coords.Count == 0)
                return -1;

            // find the closest sensor to the aimed position
            var indexedByDistance = coords.Select((item, idx) => (item, idx))
                                          .OrderBy(t => (targetPos - t.item.Value).Length);

            // OrderBy is stable, so when two sensors are at the same distance the lower index
            // wins.
            var closestIndex = indexedByDistance.First().idx;
            closestSensorPos = coords[closestIndex].Value;

            // check the distance
            var maxDistanceCm = this.GetCloseDistanceInCM();
            if ((targetPos - closestSensorPos).Length > maxDistanceCm)
                return -1;

            return closestIndex;
        }

        /// <summary>
        /// Turns a pick radius in screen pixels into plane units. The radius is 0.0234375 of the
        /// renderer height, but at least 5 px, and it is multiplied by the plane distance between
        /// two horizontally adjacent pixels sampled at the screen origin. Example: a 640 px high
        /// renderer gives 0.0234375 × 640 = 15 px; if one pixel spans 0.4 cm, the limit is 6 cm.
        /// </summary>
        private double GetCloseDistanceInCM()
        {
            double screenAreaPx = Math.Max(5.0, 0.0234375 * this.gui.Renderer.Height);

            // one 3D screen pixel in cm coordinates
            var distance_cm = (ToLayer2D_PlaneCoords(0, 0) - ToLayer2D_PlaneCoords(1, 0)).Length;

            // allowed distance between the mouse cursor and a sensor in cm
            double screenAreaCm = screenAreaPx * distance_cm;

            return screenAreaCm;
        }

        /// <summary>
        /// Sensors can be dragged only in the irregular scheme. For any other scheme, or when the
        /// positions or plane coordinates aren't valid, null is returned, which turns off dragging
        /// and highlighting.
        /// </summary>
        private IList<OuterExtSensorPositions.LayoutValue<Vector2D>> GetIrregularSensorPlaneCoords()
        {
            var sensorPositions = this.content?.SensorPositions?.IsValid == true ? this.content.SensorPositions.Value : null;
            if (sensorPositions == null || sensorPositions.Scheme != OuterExtPositionScheme.Irregular)
            {
                return null;
            }

            return this.content?.PlaneCoordinates?.IsValid == true ? this.content.PlaneCoordinates.Value : null;
        }

        private Vector2D ToLayer2D_PlaneCoords(MouseEventArgs e) => this.ToLayer2D_PlaneCoords(e.X, e.Y);
        /// <summary>
        /// Clamps the mouse to 0..Width and 0..Height, so points outside the control map to its
        /// edge. Y is then flipped, because Windows Forms counts from the top and the stage expects
        /// the origin at the bottom. Example: height 400 and mouse Y 100 give screenY 300.
        /// </summary>
        private Vector2D ToLayer2D_PlaneCoords(int mouseX, int mouseY)
        {
            // mouse X and Y goes from 0 to control.Width-1 and control.Height-1

            var screenX = (double)Math.Max(0, Math.Min(this.gui.Renderer.Width, mouseX));
            var screenY = (double)Math.Max(0, Math.Min(this.gui.Renderer.Height, mouseY));

            // flip Y
            screenY = this.gui.Renderer.Height - screenY;

            // map this relative position to Layer2D
            // NOTE: be careful, because in case of Layer3D this perspective projection will give different results
            // than the GlSpatialPlot simple axonometric projection.
            return this.spatial_stage.Screen2Plane(screenX, screenY, (Vector2D)this.gui.Renderer.RenderWindow.Rectangle.Size);
        }

        private bool IsDraggingSensor
        {
            // although it's a bit odd, it's better for code readability
            get => this._isDraggingSensor;
        }

        /// <summary>
        /// Remembers the index and start position so CancelDraggingSensor can restore the sensor. A
        /// second call during an active drag is ignored, and a negative index throws.
        /// </summary>
        private void BeginDraggingSensor(int sensorIndex, Vector2D originalSensorPosition)
        {
            if (sensorIndex < 0) throw new ArgumentOutOfRangeException(nameof(sensorIndex));
            if (this.IsDraggingSensor)
                return; // only once

            this._isDraggingSensor = true;
            this.draggedSensorIndex = sensorIndex;
            this.draggedSensorStartPos = originalSensorPosition;
            this.spatial_stage.HighlightedPlaneCoordIndex = sensorIndex;
        }

        /// <summary>
        /// Clears the drag state first, which briefly redraws the sensor at its start position. It
        /// then checks the index again against the current coordinates, since they may have changed
        /// during the drag, and commits the drop position to the content.
        /// </summary>
        private void StopDraggingSensor(Vector2D currentPlanePos)
        {
            if (!this.IsDraggingSensor)
                return;

            var sensorIndex = this.draggedSensorIndex;
            this.CancelDraggingSensor();

            var coords = this.GetIrregularSensorPlaneCoords();
            if (coords == null || coords.Count == 0)
                return;

            if (sensorIndex < 0 || coords.Count <= sensorIndex)
                return;

            this.SetSensorPosition(sensorIndex, currentPlanePos, guiOnly: false);
        }

        /// <summary>
        /// Resets the drag fields before redrawing, so IsDraggingSensor is already false when
        /// SetSensorPosition runs. The restore is only drawn; nothing is written to the content.
        /// The stop, right-click and control event paths all end a drag through this method.
        /// </summary>
        private void CancelDraggingSensor()
        {
            if (!this.IsDraggingSensor)
                return;

            var sensorIndex = this.draggedSensorIndex;
            var originalSensorPosition = this.draggedSensorStartPos;

            this._isDraggingSensor = false;
            this.draggedSensorIndex = -1;
            this.draggedSensorStartPos = new Vector2D();

            this.SetSensorPosition(sensorIndex, originalSensorPosition, guiOnly: true);
            this.spatial_stage.HighlightedPlaneCoordIndex = -1;
        }

        /// <summary>
        /// Copies the coordinate list, replaces the value of one entry through WithValue, and shows
        /// the copy on the stage. With guiOnly false it also stores all positions in the content as
        /// irregular positions and refreshes the control's raw data table. An out-of-range index or
        /// a scheme other than irregular does nothing.
        /// </summary>
        private void SetSensorPosition(int sensorIndex, Vector2D planePos, bool guiOnly)
        {
            var coords = this.GetIrregularSensorPlaneCoords();
            if (coords == null) return;
            if (sensorIndex < 0 || coords.Count <= sensorIndex) return;
            var allCoords = coords.ToArray();
            allCoords[sensorIndex] = allCoords[sensorIndex].WithValue(planePos);

            this.spatial_stage.PlaneCoordinates = allCoords;

            if (guiOnly) return;
            var sensorPosDataInput = this.content?.SensorPositions;
            var sensorPos = sensorPosDataInput.Value;
            if (sensorPosDataInput == null || sensorPos == null) return;
            // This write isn't wrapped in sensor_pos_busy, so if the content raises Changed here,
            // the control reloads from the content.
            sensorPosDataInput.Value = sensorPos.WithIrregularSensorPositions(allCoords.Select(lv => lv.Value).ToArray());

            // updates RawDataDisplayTable to the newest data
            this.gui.EnsureRawDataTableShowsLatestData();
        }

        #endregion

        /// <summary>
        /// Creates the control and wires its events. The height and sensor handlers skip events
        /// raised while this class loads values (busy counter above zero) and events raised after
        /// disposal. Otherwise they cancel a drag, mark the change as pending, save at once when
        /// AutoApplyChanges is on, and raise DataChanged.
        /// </summary>
        private void SetupGui(Sound.ISoundService sound_service, ProjectOptions currentProjectOptions)
        {
            this.gui = new Zennorio.Gui.OuterExtSpatialContentEditor(this.registry, this.unitsService, currentProjectOptions);
            this.gui.SetupTranslation(this.translator);
            this.gui.SoundService = sound_service;

            this.gui.PlaneHeightChanged += (s, e) =>
            {
                if (!this.IsDisposed && this.plane_busy == 0)
                {
                    if (this.IsDraggingSensor)
                        this.CancelDraggingSensor();

                    this.plane_changed = true;
                    if (this.AutoApplyChanges)
                        this.SavePlane();
                    this.OnDataChanged();
                }
            };
            this.gui.SensorPositionsChanged += (s, e) =>
            {
                if (!this.IsDisposed && this.sensor_pos_busy == 0)
                {
                    if (this.IsDraggingSensor)
                        this.CancelDraggingSensor();

                    this.sensor_pos_changed = true;
                    if (this.AutoApplyChanges)
                        this.SaveSensorPositions();
                    this.OnDataChanged();

                    // save the sensor pos -- yeah, this should not be inside control, but there is now no clean way to refresh the data in gui when 
                    // controler changes the content directly

                    settings.Write("/LastUsedData/SpatialContent/SensorCount", this.gui.SensorPositions.RegularSensorCount);
                    settings.Write("/LastUsedData/SpatialContent/PositionScheme", this.gui.SensorPositions.Scheme.ToString());
                }
            };
            // Any change of the control's active state ends a drag and puts the sensor back.
            this.gui.IsActiveChanged += (s, e) =>
            {
                this.CancelDraggingSensor();
            };

            this.gui.ExportImageClick += this.ExportImage;
            this.gui.ConvertToIrregularSchemaRequest += this.ConvertToIrregularSchema;

            
        }

        /// <summary>
        /// Asks the user for title, size, DPI and target in a dialog and remembers the options for
        /// next time. A custom size is rendered off-screen into a frame buffer of that size, with
        /// the camera aspect ratio matched to it. On failure it falls back to copying the on-screen
        /// buffer. The image goes to a file when a path was chosen, and into the project's image
        /// container otherwise.
        /// </summary>
        private void ExportImage(object sender, EventArgs e)
        {
            var imageContainer = (ImageContainerContent)(this.content.Root.TryFind("ImageContainer"));
            if (imageContainer == null)
            {
                FLog.Warn("ImageContainer not found.");
                return;
            }

            // get picture name
            var _3dMeasurementTitle = ArborSonic3D.Utils.CsvTranslations.Get("ProjectPanel", "SpatialData_Text");
            // Under a layer the title becomes the layer name, " - ", and the translated title;
            // otherwise it is the translated title alone.
            var name = (this.content.Parent is LayerContent lc) ? lc.LayerName.Value + " - " + _3dMeasurementTitle : _3dMeasurementTitle;

            // read picture properties
            var imgWidth = settings.ReadInt32("/LastUsedData/SnapshotPicture/Width", SnapshotPictureForm.DefaultCustomWidth);
            var imgHeight = settings.ReadInt32("/LastUsedData/SnapshotPicture/Height", SnapshotPictureForm.DefaultCustomHeight);
            var imgDPI = settings.ReadInt32("/LastUsedData/SnapshotPicture/DPI", SnapshotPictureForm.DefaultDPI_CustomSize);
            var showInPixels = settings.ReadBoolean("/LastUsedData/SnapshotPicture/ShowSizeInPixels", true);
            
            // ask user
            bool pictureIsScreenSized;
            string filename;
            using (var form = new SnapshotPictureForm())
            {
                form.SetupTranslation(this.translator);
                form.Title = name;
                form.OriginalImageSizePx = this.gui.Renderer.RenderWindow.Rectangle.Size;
                form.CustomImageSizePx = new Size(imgWidth, imgHeight);
                form.CustomDPI = imgDPI;
                form.IsCustomImageSize = settings.ReadBoolean("/LastUsedData/SnapshotPicture/CustomSize", true);
                form.MeasurementSystem = this.unitsService.MeasurementSystem;
                form.ShowCustomSizeInPixels = showInPixels;
                form.ProjectFilePath = Controller.ProjectController.CurrentProjectContent?.TryGetPhysicalFilePath();

                // Cancel returns before any settings are written or anything is rendered.
                if (form.ShowDialog(this.gui.FindForm()) == DialogResult.Cancel)
                    return;

                // set data
                name = form.Title;
                (imgWidth, imgHeight, imgDPI) = form.FinalImageDimensions;
                pictureIsScreenSized = !form.IsCustomImageSize;
                filename = form.SaveFilePath;

                // save settings
                settings.Write("/LastUsedData/SnapshotPicture/ShowSizeInPixels", form.ShowCustomSizeInPixels);
                settings.Write("/LastUsedData/SnapshotPicture/CustomSize", form.IsCustomImageSize);
                // Width, height and DPI are stored only for custom sizes, so a screen-sized export
                // keeps the last custom values.
                if (form.IsCustomImageSize)
                {
                    settings.Write("/LastUsedData/SnapshotPicture/Width", imgWidth);
                    settings.Write("/LastUsedData/SnapshotPicture/Height", imgHeight);
                    settings.Write("/LastUsedData/SnapshotPicture/DPI", imgDPI);
                }
            }

            // finally, render & save the picture
            if (!pictureIsScreenSized)
            {
                try
                {
                    using (var framebuffer = new FrameBufferObject(imgWidth, imgHeight))
                    {
                        // set new RenderTarget
                        var newRenderWindow = gui.Renderer.RenderTarget.GetWindow(new System.Drawing.Rectangle(0, 0, imgWidth, imgHeight));
                        newRenderWindow.Activate(true);
                        // The aspect ratio must match the target or the picture is stretched; for
                        // example, 1600×900 gives about 1.78.
                        spatial_stage.Camera.AspectRatio = imgWidth / (double)imgHeight;
                        spatial_stage.RenderWindow = newRenderWindow;

                        // render
                        spatial_stage.Render();

                        // copy buffer
                        var bitmap = framebuffer.CopyBuffer(null);

                        // finalize picture
                        if (!String.IsNullOrEmpty(filename))
                            // saves to file
                            SnapshotPictureForm.SaveAndDisposeImage_WithGeneratedExif(ref bitmap, filename, imgDPI, Controller.ProjectController.CurrentProjectContent);
                        else
                            // adds to project
                               imageContainer.AddAndDisposeImage_NoExifCheck(ref bitmap, name, imgDPI);
                    }

                }
                catch(Exception ex)
                {
                    // Any exception in the block, including one from saving, switches to the
                    // screen-sized path, so a picture is still produced after the message.
                    FLog.Warn("OpenGl Framebuffer Object EXT failed. Falling back to glReadPixel().", ex);
                    System.Windows.Forms.MessageBox.Show(gui.ParentForm, "Custom sized off-screen rendering failed. Falling back to screen-sized picture.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    pictureIsScreenSized = true;
                }
                finally
                {
                    // change back RenderTarget
                    spatial_stage.RenderWindow = gui.Renderer.RenderWindow;
                    // Runs after success or failure, so the on-screen view renders to its own
                    // window with its own aspect ratio again.
                    spatial_stage.RenderWindow.Activate(true);
                    spatial_stage.Camera.AspectRatio = gui.Renderer.RenderWindow.Rectangle.Width / (double)gui.Renderer.RenderWindow.Rectangle.Height;
                }
            }

            if (pictureIsScreenSized)
            {
                // notest:
                // - stencil buffer content is not copied with this method!

                var bmp = new Bitmap(gui.Renderer.RenderWindow.Rectangle.Width - 2, 
                                     gui.Renderer.RenderWindow.Rectangle.Height - 2, 
                                     System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                // The bitmap is 2 pixels smaller than the render window in each direction and is
                // filled from the top-left corner.
                gui.Renderer.RenderTarget.CopyBuffer(Point.Empty, bmp);

                // finalize picture
                if (!String.IsNullOrEmpty(filename))
                    // saves to file
                    SnapshotPictureForm.SaveAndDisposeImage_WithGeneratedExif(ref bmp, filename, imgDPI, Controller.ProjectController.CurrentProjectContent);
                else
                    // adds to project
                    imageContainer.AddAndDisposeImage_NoExifCheck(ref bmp, name, imgDPI);
            }
        }

        /// <summary>
        /// Replaces the positions with their irregular form. If the content raises Changed, the
        /// control reloads through ContentSensorPositionsChanged, because no busy counter is set
        /// here.
        /// </summary>
        private void ConvertToIrregularSchema(object sender, EventArgs e)
        {
            if (this.content == null || this.content.SensorPositions.Value == null)
                return;

            var irregularPos = this.content.SensorPositions.Value.ConvertToIrregular();
            this.content.SensorPositions.Value = irregularPos;
        }

        /// <summary>
        /// Fills the height field from the Z of the plane center. It uses 0 when there is no
        /// content or no valid plane. The busy counter makes the control's height handler ignore
        /// the value set here, and plane_changed is cleared because the field now matches the
        /// content.
        /// </summary>
        void LoadPlane()
        {
            this.plane_busy++;
            if (content == null)
            {
                gui.PlaneHeightInCM = 0;
                gui.PlaneHeightReadOnly = true;
            }
            else
            {
                if (!content.Plane.IsValid)
                    gui.PlaneHeightInCM = 0;
                else
                    gui.PlaneHeightInCM = content.Plane.Value.Center.Z;

                gui.PlaneHeightReadOnly = this.read_only;
            }
            this.plane_changed = false;
            this.plane_busy--;
        }

        /// <summary>
        /// Writes the field back to PlaneHeight and expects content to be set. The counter keeps
        /// ContentPlaneChanged from reloading the field in the middle of the save.
        /// </summary>
        void SavePlane()
        {
            this.plane_busy++;
            content.PlaneHeight.Value = gui.PlaneHeightInCM;
            this.plane_changed = false;
            this.plane_busy--;
        }

        /// <summary>
        /// Reloads the height only for changes that SavePlane didn't cause.
        /// </summary>
        void ContentPlaneChanged(object sender, EventArgs e)
        {
            if (!this.IsDisposed)
                if (this.plane_busy == 0)
                    LoadPlane();
        }

        /// <summary>
        /// Tree changes with any sender other than the loaded content are ignored.
        /// </summary>
        void ContentChanged(object sender, EventArgs e)
        {
            if (!this.IsDisposed)
            {
                if (sender == this.content)
                {
                    UpdatePreviewData();
                    UpdatePreviewScale();
                }
            }
        }

        /// <summary>
        /// With no content, the control is cleared and left editable. With content but no
        /// positions, the control shows defaults built by CreateEmpty from the application
        /// settings, with pd set to 0.0 for concrete sensors; these defaults are not written to the
        /// content, and the distances are cleared. Stored positions are shown together with their
        /// distances.
        /// </summary>
        void LoadSensorPositions()
        {
            this.sensor_pos_busy++;
            if (content == null)
            {
                gui.SetSensorPositions(null, gui.ProjectOptions);
                gui.SensorPositionsReadOnly = false;
            }
            else
            {
                if(content.SensorPositions.Value == null)
                {
                    OuterExtSensorPositions positions = OuterExtSensorPositions.CreateEmpty(settings);
                    
                    if (content.ProjectOptions.Value.Sensors == SensorParameters.Concrete)
                    {
                        // sensor -z pos if it is concrete
                        positions = positions.Clone(pd: 0.0);
                    }

                    gui.SetSensorPositions(positions, content.ProjectOptions.Value);
                    gui.SensorDistances = null;
                }
                else
                {
                    gui.SetSensorPositions(this.content.SensorPositions.Value, content.ProjectOptions.Value);
                    this.UpdateSensorDistances();
                }

                gui.SensorPositionsReadOnly = this.read_only;
            }
            this.sensor_pos_changed = false;
            this.sensor_pos_busy--;
        }

        /// <summary>
        /// Stores the control's positions in the content, recomputes the distances shown and clears
        /// the pending flag. Null content is logged and skipped. The busy counter keeps
        /// ContentSensorPositionsChanged from reloading during the write.
        /// </summary>
        void SaveSensorPositions()
        {
            if (this.content == null)
            {
                // this is unexpected
                FLog.Warn("Unexpected state: content is null. Sensor positions could not be updated.");
                return;
            }

            this.sensor_pos_busy++;
            content.SensorPositions.Value = gui.SensorPositions;
            UpdateSensorDistances();
            this.sensor_pos_changed = false;
            this.sensor_pos_busy--;
        }

        /// <summary>
        /// Reloads only for changes that SaveSensorPositions didn't cause.
        /// </summary>
        void ContentSensorPositionsChanged(object sender, EventArgs e)
        {
            if (this.sensor_pos_busy == 0)
                LoadSensorPositions();
        }

        /// <summary>
        /// Distances are read from the content, not from the control, so they reflect saved
        /// positions only.
        /// </summary>
        private void UpdateSensorDistances()
        {
            if (this.content != null && this.content.SensorPositions.IsValid)
                this.gui.SensorDistances = this.content.SensorPositions.Value.SensorCurveDistances;
            else
                this.gui.SensorDistances = null;
        }

        /// <summary>
        /// Keeps the previous stage radius when there is no valid MaxRadius.
        /// </summary>
        private void UpdatePreviewScale()
        {
            if (this.content == null || !this.content.MaxRadius.IsValid)
                return;

            this.spatial_stage.MaxRadius = this.content.MaxRadius.Value;
        }

        #region IDataEditor members

        /// <summary>
        /// Setting the same object does nothing. Any other value first releases the old content. A
        /// null or disposed value leaves the editor empty, and a live one is subscribed and loaded.
        /// </summary>
        public OuterExtSpatialContent Data
        {
            get { return this.content; }
            set
            {
                if (this.content != value)
                {
                    ReleaseContent();
                    if (value != null && !value.IsDisposed)
                    {
                        this.content = value;
                        GrabContent();
                    }
                }
            }
        }

        /// <summary>
        /// Subscribes to the three content events before loading, so changes that happen after the
        /// load are caught.
        /// </summary>
        private void GrabContent()
        {
            if (this.content != null)
            {
                this.content.Plane.Changed += this.ContentPlaneChanged;
                this.content.SensorPositions.Changed += this.ContentSensorPositionsChanged;
                this.content.TreeChanged += this.ContentChanged;
            }

            LoadPlane();
            LoadSensorPositions();
            UpdatePreviewData();
            UpdateSensorDistances();
            UpdatePreviewScale();
        }

        /// <summary>
        /// Shows the content's coordinates and compass angle when the content is valid, and enables
        /// export only then. Otherwise the stage is emptied and the angle is reset to 0.
        /// </summary>
        private void UpdatePreviewData()
        {
            if (this.content != null && this.content.IsValid)
            {
                this.spatial_stage.PlaneCoordinates = this.content.PlaneCoordinates.Value;
                this.spatial_stage.CompassStageSet.SetGrabberAngle(this.content.AngleToNorth.Value);
                this.gui.ExportImageEnabled = true;
            }
            else
            {
                this.spatial_stage.PlaneCoordinates = null;
                this.spatial_stage.CompassStageSet.SetGrabberAngle(0);
                this.gui.ExportImageEnabled = false;
            }
        }

        /// <summary>
        /// Unsubscribes before dropping the reference, then reloads with no content, which empties
        /// the control and the stage. Pending edits are lost because the loads clear both flags.
        /// </summary>
        private void ReleaseContent()
        {
            if (this.content != null)
            {
                this.content.TreeChanged -= this.ContentChanged;
                this.content.Plane.Changed -= this.ContentPlaneChanged;
                this.content.SensorPositions.Changed -= this.ContentSensorPositionsChanged;
            }

            this.content = null;

            LoadPlane();
            LoadSensorPositions();
            UpdatePreviewData();
        }

        bool read_only = false;

        /// <summary>
        /// Applies to both fields at once. Each load with content also applies it again.
        /// </summary>
        public bool ReadOnly
        {
            set
            {
                if (this.read_only != value)
                {
                    this.read_only = value;
                    this.gui.PlaneHeightReadOnly = this.read_only;
                    this.gui.SensorPositionsReadOnly = this.read_only;
                }
            }

            get
            {
                return this.read_only;
            }
        }

        public bool ModifiesOriginalData
        {
            get { return true; }
        }

        bool auto_apply_changes;

        /// <summary>
        /// Turning this on saves any pending edits at once. Turning it off leaves the pending state
        /// as it is.
        /// </summary>
        public bool AutoApplyChanges
        {
            get
            {
                return this.auto_apply_changes;
            }
            set
            {
                if (this.auto_apply_changes != value)
                {
                    this.auto_apply_changes = value;
                    if (this.auto_apply_changes)
                        this.ApplyChanges();
                }
            }
        }

        /// <summary>
        /// True while either field has been edited in the control but not yet saved or reloaded.
        /// </summary>
        public bool HasPendingChanges
        {
            get
            {
                return this.plane_changed || this.sensor_pos_changed;
            }
        }

        /// <summary>
        /// Saves only the parts that are marked as changed.
        /// </summary>
        public void ApplyChanges()
        {
            if (this.plane_changed)
                this.SavePlane();
            if (this.sensor_pos_changed)
                this.SaveSensorPositions();
        }

        /// <summary>
        /// Reloads only the edited parts from the content, which drops the control's edits.
        /// </summary>
        public void DiscardChanges()
        {
            if (this.plane_changed)
                this.LoadPlane();
            if (this.sensor_pos_changed)
                this.LoadSensorPositions();
        }

        public Control Control
        {
            get
            {
                return this.gui;
            }
        }

        public event EventHandler DataChanged;

        void OnDataChanged()
        {
            if (this.DataChanged != null)
                this.DataChanged(this, EventArgs.Empty);
        }

        #endregion
        #region IEditor implementation

        /// <summary>
        /// Non-generic access casts, so a non-null value of another type throws
        /// InvalidCastException.
        /// </summary>
        object IEditor.Data
        {
            get { return this.Data; }
            set { this.Data = (OuterExtSpatialContent)value; }
        }

        #endregion

        /// <summary>
        /// Does nothing after disposal.
        /// </summary>
        internal void StopCaliper()
        {
            if (this.IsDisposed)
                return;

            this.gui?.StopCaliper();
        }




        private readonly IRegistry registry;
        private IApplicationSettings settings;
        private ITranslator translator;
        private IUnitsService unitsService;
        private bool m_bIsDisposed;
        private LayerSpatialStage spatial_stage;
        /// <summary>
        /// -1 when no drag is active.
        /// </summary>
        private int draggedSensorIndex = -1;
        private bool _isDraggingSensor;
        /// <summary>
        /// Start position that a cancel uses to put the sensor back.
        /// </summary>
        private Vector2D draggedSensorStartPos;

        private Zennorio.Gui.OuterExtSpatialContentEditor gui;
        private OuterExtSpatialContent content;
        /// <summary>
        /// Set when the height field was edited since the last load or save.
        /// </summary>
        bool plane_changed;
        /// <summary>
        /// Nesting counter that is above zero while this class writes the plane to the control or
        /// the content, so both change handlers skip their own echo.
        /// </summary>
        int plane_busy;
        bool sensor_pos_changed;
        /// <summary>
        /// Same counter as plane_busy, for sensor positions.
        /// </summary>
        int sensor_pos_busy;
    }
}
