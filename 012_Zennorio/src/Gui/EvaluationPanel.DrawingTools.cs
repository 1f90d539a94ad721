/*
 * Implements the drawing tools of the evaluation panel: editing a crown outline, a reference
 * length and a tilt line on the picture, plus overlay visibility, background colour tones, zoom,
 * image export, a velocity-limit warning row and rotation requests. Each drawing button finds or
 * creates its algorithm in the shared algorithms list, starts it with StartCurrentAlgorithm, locks
 * the other controls and stores in algCloseAction a lambda that unlocks them and raises change
 * notifications. Clicking a drawing button while currAlgorithm is set, or clicking
 * ConfirmDrawnChanges_Button, calls StopCurrentAlgorithm(true) instead of starting a new tool.
 * Zoom state lives in fLastZoomRatio and bImageIsFitToWindow, which the zoom handlers, resize
 * handling and export share.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.Evaluation;
using Zennorio.F3DModel.Evaluation;
using Zennorio.F3DModel.Evaluation.EN1991;
using Zennorio.Model.Units;
using Zennorio.OldCommon.Translation;
using Zennorio.WinForms.Utils;
using Application = System.Windows.Forms.Application;
using Button = System.Windows.Forms.Button;
using Panel = System.Windows.Forms.Panel;
using TextBox = System.Windows.Forms.TextBox;
using Zennorio.Utils;
using Zennorio.Model.Math;

namespace Zennorio.Gui
{
    public partial class EvaluationPanel : UserControl, IActivateable, ITranslatable
    {
        #region Drawing

        /// <summary>
        /// Builds the full crown calculator only when every input exists: a crown with a non-empty
        /// centre of gravity, a tilt straightening transformation about that centre, a nonzero
        /// pixel length and the crown's central height line. Any missing input gives null, so
        /// callers must handle a null result.
        /// </summary>
        public IAreaCalculator GetDrawnAreaCalculator()
        {
            var crownAlg = GetFirstOfType<TreeCrownAlgorithm>();
            if (crownAlg == null || crownAlg.CenterOfGravity == PointF.Empty)
                return null;

            var tiltAlg = GetFirstOfType<TreeTiltAlgorithm>();
            var tiltTransformation = tiltAlg?.GetStraighteningTransformation(crownAlg.CenterOfGravity);
            if (tiltTransformation == null)
                return null;

            // A zero pixel length gives no scale for turning drawn pixels into metres, so no
            // calculator can be made.
            var meterInPixel = this.LengthOfAPixelInSI;
            if (meterInPixel == 0)
                return null;

            if (tiltAlg == null || !tiltAlg.GetCrownCentralHeightLine(crownAlg.CenterOfGravity, out var bottomCrownPoint, out var topCrownPoint))
                return null;

            return crownAlg.GetCrownAreaCalculator(CrownBottomHeightDisplayInMeters, meterInPixel, bottomCrownPoint, topCrownPoint, tiltTransformation);
        }

        /// <summary>
        /// Unlike GetDrawnAreaCalculator, this variant needs no tilt line, only a crown with a
        /// centre of gravity and a nonzero pixel scale.
        /// </summary>
        public ICrownModel GetDrawnCrownAreaOnlyCalculator()
        {
            var crownAlg = GetFirstOfType<TreeCrownAlgorithm>();
            if (crownAlg == null || crownAlg.CenterOfGravity == PointF.Empty)
                return null;

            var meterInPixel = this.LengthOfAPixelInSI;
            if (meterInPixel == 0)
                return null;

            return crownAlg.GetCrownAreaOnlyCalculator(meterInPixel);
        }

        /// <summary>
        /// Raises DrawnCrownAreaChanged on every call, even when no area can be computed. With no
        /// crown algorithm the event carries null points, and with zero scale or no crown the area
        /// is the initial 0. The return value is true only when the area was computed, and callers
        /// use it to decide whether to repaint.
        /// </summary>
        private bool RaiseDrawnCrownAreaChanged()
        {
            var result = false;
            var crownAlg = GetFirstOfType<TreeCrownAlgorithm>();
            var meterInPixel = this.LengthOfAPixelInSI;
            var crownArea = 0d;
            if (meterInPixel != 0 && crownAlg != null && crownAlg.TryGetCurveAreaInSI(meterInPixel, out crownArea))
            {
                result = true;
            }
            DrawnCrownAreaChanged?.Invoke(this, new DrawnCrownAreaChangedEventArgs(crownAlg?.Points, meterInPixel, crownArea));
            return result;
        }

        /// <summary>
        /// The same button both starts and ends crown drawing: while any algorithm is active, the
        /// click is treated as a confirmation and nothing new starts.
        /// </summary>
        private void DrawCrownArea_Button_Click(object sender, EventArgs e) {
            if (this.currAlgorithm != null) {
                ConfirmDrawnChanges_Button_Click(this, EventArgs.Empty);
                return;
            }

            this.SelectedCrownModel = CrownModel.Drawn;

            // The crown algorithm is created on first use and added to the shared list, and the
            // visibility menu is refreshed so its crown item becomes enabled.
            var tca = GetFirstOfType<TreeCrownAlgorithm>();
            if (tca == null) {
                tca = new TreeCrownAlgorithm(unitsService);
                InitializeAlgorithm(tca);
                this.algorithms.Add(tca);
                UpdateVisibilityMenu();
            }
            tca.Mode = TreeCrownAlgorithm.ClickMode.AddOrDrag;
            StartCurrentAlgorithm(tca);

            SetAllAlgorithmButtonsEnabled(false);
            this.LeftSideControls_TableLayoutPanel.Enabled = false;
            // After the blanket disable this tool's own button is enabled again, so a second click
            // can reach the confirm branch at the top.
            this.DrawCrownArea_LeftSide_Button.Enabled = true;
            this.SetConfirmDrawnChangesButtonVisible(true);

            this.algCloseAction = () =>
            {
                SetAllAlgorithmButtonsEnabled(true);
                this.LeftSideControls_TableLayoutPanel.Enabled = true;
                // Insert and delete depend on the finished crown, so their enabled state is
                // recomputed only once the session has ended.
                this.InsertCrownPoint__RightSide_Button.Enabled = this.CanInsertDeleteCrownPoints();
                this.DeleteCrownPoint__RightSide_Button.Enabled = this.CanInsertDeleteCrownPoints();
                this.SetConfirmDrawnChangesButtonVisible(false);
                if (this.RaiseDrawnCrownAreaChanged())
                    this.PaintPicture();
            };
        }

        private void RaiseDrawnRefLengthChanged()
        {
            RaiseDrawnCrownAreaChanged();
        }

        /// <summary>
        /// Follows the same start-or-confirm pattern as crown drawing, but for the reference-length
        /// algorithm.
        /// </summary>
        private void DrawRefLength_Button_Click(object sender, EventArgs e) {
            if (this.currAlgorithm != null) {
                ConfirmDrawnChanges_Button_Click(this, EventArgs.Empty);
                return;
            }

            this.SelectedCrownModel = CrownModel.Drawn;
            
            var ralg = GetFirstOfType<RefLengthAlgorithm>();
            if (ralg == null) {
                ralg = new RefLengthAlgorithm(unitsService);
                InitializeAlgorithm(ralg);
                this.algorithms.Add(ralg);
                UpdateVisibilityMenu();
            }
            StartCurrentAlgorithm(ralg);
            // The handler is attached on each start and detached in the close action, so repeated
            // sessions do not stack duplicate handlers.
            ralg.LengthEntered += OnDrawnRefLengthEntered;

            SetAllAlgorithmButtonsEnabled(false);
            this.LeftSideControls_TableLayoutPanel.Enabled = false;
            this.DrawRefLength_LeftSide_Button.Enabled = true;
            this.SetConfirmDrawnChangesButtonVisible(true);

            this.algCloseAction = () =>
            {
                ralg.LengthEntered -= OnDrawnRefLengthEntered;
                SetAllAlgorithmButtonsEnabled(true);
                this.LeftSideControls_TableLayoutPanel.Enabled = true;
                this.InsertCrownPoint__RightSide_Button.Enabled = this.CanInsertDeleteCrownPoints();
                this.DeleteCrownPoint__RightSide_Button.Enabled = this.CanInsertDeleteCrownPoints();
                this.SetConfirmDrawnChangesButtonVisible(false);
                // RaiseDrawnRefLengthChanged only forwards to RaiseDrawnCrownAreaChanged, so when
                // the first raise succeeds DrawnCrownAreaChanged fires a second time.
                if(this.RaiseDrawnCrownAreaChanged())
                {
                    this.PaintPicture();
                    RaiseDrawnRefLengthChanged();
                }                    
            };
        }

        /// <summary>
        /// Once a length has been entered the session ends at once through the confirm button,
        /// whatever dialogResultIsOK holds.
        /// </summary>
        private void OnDrawnRefLengthEntered(Object sender, bool dialogResultIsOK)
        {
            ConfirmDrawnChanges_Button.PerformClick();
        }

        /// <summary>
        /// Copies the drawn angle only when the algorithm exists and its angle is nonzero, so a
        /// missing tilt line or a zero angle leaves DrawnTiltAngleInDegrees at its previous value.
        /// </summary>
        private void RaiseDrawnTreeTiltChanged()
        {
            var tta = GetFirstOfType<TreeTiltAlgorithm>();
            if (tta != null && tta.Angle != 0)
                this.DrawnTiltAngleInDegrees = tta.Angle;
        }

        private void DrawTiltAngle_Button_Click(object sender, EventArgs e) {
            if (this.currAlgorithm != null) {
                ConfirmDrawnChanges_Button_Click(this, EventArgs.Empty);
                return;
            }

            this.SelectedCrownModel = CrownModel.Drawn;

            var ttalg = GetFirstOfType<TreeTiltAlgorithm>();
            if (ttalg == null) {
                ttalg = new TreeTiltAlgorithm();
                InitializeAlgorithm(ttalg);
                this.algorithms.Add(ttalg);
                UpdateVisibilityMenu();
            }

            StartCurrentAlgorithm(ttalg);

            SetAllAlgorithmButtonsEnabled(false);
            // Unlike the crown and reference tools, only the manual tilt input is locked here, not
            // the whole left-side table, because a drawn angle replaces the manual one.
            ManualTiltAngle_UnitNumeric.Enabled = false;
            this.DrawTiltAngle_LeftSide_Button.Enabled = true;
            this.SetConfirmDrawnChangesButtonVisible(true);

            this.algCloseAction = () =>
            {
                SetAllAlgorithmButtonsEnabled(true);
                ManualTiltAngle_UnitNumeric.Enabled = true;
                this.InsertCrownPoint__RightSide_Button.Enabled = this.CanInsertDeleteCrownPoints();
                this.DeleteCrownPoint__RightSide_Button.Enabled = this.CanInsertDeleteCrownPoints();
                this.SetConfirmDrawnChangesButtonVisible(false);
                // The tilt angle is pushed before the crown area is recomputed, because the crown
                // calculator straightens the crown with the tilt line.
                this.RaiseDrawnTreeTiltChanged();
                if(this.RaiseDrawnCrownAreaChanged())
                {
                    this.PaintPicture();
                    RaiseDrawnRefLengthChanged();
                }                    
            };
        }

        /// <summary>
        /// Insert mode does not toggle: it is ignored while an algorithm runs, and it needs at
        /// least two visible crown points.
        /// </summary>
        private void InsertCrownPoint__RightSide_Button_Click(object sender, EventArgs e) {
            if (this.currAlgorithm != null)
                return;

            if (!this.CanInsertDeleteCrownPoints())
                return;

            this.SelectedCrownModel = CrownModel.Drawn;

            // The CanInsertDeleteCrownPoints check above guarantees the crown algorithm exists
            // here, so tca is not null.
            var tca = GetFirstOfType<TreeCrownAlgorithm>();
            tca.Mode = TreeCrownAlgorithm.ClickMode.InsertOrDrag;
            StartCurrentAlgorithm(tca);

            this.SetAllAlgorithmButtonsEnabled(false);
            this.SetConfirmDrawnChangesButtonVisible(true);

            this.algCloseAction = () =>
            {
                this.SetAllAlgorithmButtonsEnabled(true);
                this.InsertCrownPoint__RightSide_Button.Enabled = this.CanInsertDeleteCrownPoints();
                this.DeleteCrownPoint__RightSide_Button.Enabled = this.CanInsertDeleteCrownPoints();
                this.SetConfirmDrawnChangesButtonVisible(false);
                if(this.RaiseDrawnCrownAreaChanged())
                    this.PaintPicture();
            };
        }

        /// <summary>
        /// Mirrors insertion, but puts the crown algorithm in Delete mode so that clicks remove
        /// points.
        /// </summary>
        private void DeleteCrownPoint__RightSide_Button_Click(object sender, EventArgs e) {
            if (this.currAlgorithm != null)
                return;

            if (!this.CanInsertDeleteCrownPoints())
                return;

            this.SelectedCrownModel = CrownModel.Drawn;

            var tca = GetFirstOfType<TreeCrownAlgorithm>();
            tca.Mode = TreeCrownAlgorithm.ClickMode.Delete;
            StartCurrentAlgorithm(tca);

            this.SetAllAlgorithmButtonsEnabled(false);
            this.SetConfirmDrawnChangesButtonVisible(true);

            algCloseAction = () =>
            {
                this.SetAllAlgorithmButtonsEnabled(true);
                this.InsertCrownPoint__RightSide_Button.Enabled = this.CanInsertDeleteCrownPoints();
                this.DeleteCrownPoint__RightSide_Button.Enabled = this.CanInsertDeleteCrownPoints();
                this.SetConfirmDrawnChangesButtonVisible(false);
                if(this.RaiseDrawnCrownAreaChanged())
                    this.PaintPicture();
            };
        }

        public event Action DrawnLinesCleared;
        /// <summary>
        /// Only an explicit Yes goes on; any other answer leaves all drawings untouched.
        /// </summary>
        private void ClearDrawnLines__RightSide_Button_Click(object sender, EventArgs e) {
            DialogResult result = MessageBox.Show(this.FindForm(), translator.Get("EvaluationPanel", "ClearDrawnLineConfirmationMsgBox_Text"), string.Empty, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (result != DialogResult.Yes)
                return;

            // The active session is stopped with false, where the confirm button passes true, and
            // the algorithm list is then emptied.
            this.StopCurrentAlgorithm(false);
            this.algorithms.Clear();
            // With the list empty the notifications report no points and a zero area, while the
            // tilt angle keeps its last value because RaiseDrawnTreeTiltChanged finds no tilt
            // algorithm.
            RaiseDrawnCrownAreaChanged();
            RaiseDrawnRefLengthChanged();
            RaiseDrawnTreeTiltChanged();

            SetAllAlgorithmButtonsEnabled(true);
            this.InsertCrownPoint__RightSide_Button.Enabled = this.CanInsertDeleteCrownPoints();
            this.DeleteCrownPoint__RightSide_Button.Enabled = this.CanInsertDeleteCrownPoints();
            this.SetConfirmDrawnChangesButtonVisible(false);
            this.PaintPicture();
            // Refreshing the menu disables all three visibility items, since no algorithm of any
            // type remains.
            this.UpdateVisibilityMenu();
            DrawnLinesCleared?.Invoke();
        }

        /// <summary>
        /// Returns true only when no session is active, a crown algorithm exists and is visible,
        /// and it has at least two actual points; hidden crowns cannot be edited.
        /// </summary>
        private bool CanInsertDeleteCrownPoints()
        {
            if (this.currAlgorithm != null)
                return false;

            var crownAlg = GetFirstOfType<TreeCrownAlgorithm>();
            if (crownAlg == null || !crownAlg.IsVisible)
                return false;

            return crownAlg.ActualPointCount >= 2;
        }

        private void ConfirmDrawnChanges_Button_Click(object sender, EventArgs e) {
            StopCurrentAlgorithm(true);
        }

        /// <summary>
        /// The confirm button and the editor controls panel take turns: exactly one of them is
        /// shown at a time.
        /// </summary>
        private void SetConfirmDrawnChangesButtonVisible(bool visible) {
            if (visible) {
                this.panelEditorControls.Hide();
                this.ConfirmDrawnChanges_Button.Show();
            }
            else {
                this.ConfirmDrawnChanges_Button.Hide();
                this.panelEditorControls.Show();
            }
        }

        private void EditorVisibility_Button_MouseDown(object sender, MouseEventArgs e) {
            this.contextMenuStripVisibility.Show(EditorVisibility_Button.PointToScreen(e.Location));
        }

        /// <summary>
        /// Each visibility item is enabled only when its algorithm exists and is checked only when
        /// that algorithm is visible. Setting Checked raises CheckedChanged, and the handlers below
        /// then write the same value back and repaint.
        /// </summary>
        private void UpdateVisibilityMenu() {
            var crownAlg = GetFirstOfType<TreeCrownAlgorithm>();
            this.toolStripMenuItemCrownAreaVisibility.Enabled = crownAlg != null;
            this.toolStripMenuItemCrownAreaVisibility.Checked = crownAlg?.IsVisible == true;

            var refAlg = GetFirstOfType<RefLengthAlgorithm>();
            this.toolStripMenuItemRefLengthVisibility.Enabled = refAlg != null;
            this.toolStripMenuItemRefLengthVisibility.Checked = refAlg?.IsVisible == true;

            var tiltAlg = GetFirstOfType<TreeTiltAlgorithm>();
            this.toolStripMenuItemTiltAngleVisibility.Enabled = tiltAlg != null;
            this.toolStripMenuItemTiltAngleVisibility.Checked = tiltAlg?.IsVisible == true;
        }

        /// <summary>
        /// Each visibility toggle does nothing when its algorithm is absent. Otherwise it copies
        /// the menu state onto the overlay and repaints.
        /// </summary>
        private void toolStripMenuItemCrownAreaVisibility_CheckedChanged(object sender, EventArgs e) {
            var tca = GetFirstOfType<TreeCrownAlgorithm>();
            if (tca != null) {
                tca.IsVisible = this.toolStripMenuItemCrownAreaVisibility.Checked;
                this.PaintPicture();
            }
        }

        private void toolStripMenuItemRefLengthVisibility_CheckedChanged(object sender, EventArgs e) {
            var rla = GetFirstOfType<RefLengthAlgorithm>();
            if (rla != null) {
                rla.IsVisible = this.toolStripMenuItemRefLengthVisibility.Checked;
                this.PaintPicture();
            }
        }

        private void toolStripMenuItemTiltAngleVisibility_CheckedChanged(object sender, EventArgs e) {
            var tta = GetFirstOfType<TreeTiltAlgorithm>();
            if (tta != null) {
                tta.IsVisible = this.toolStripMenuItemTiltAngleVisibility.Checked;
                this.PaintPicture();
            }
        }

        private void EditorColorTones_Button_MouseDown(object sender, MouseEventArgs e) {
            this.contextMenuStripBg.Show(EditorColorTones_Button.PointToScreen(e.Location));
        }

        /// <summary>
        /// The chosen menu item's icon is shown on the tone button, so sender must be a
        /// ToolStripMenuItem. Normal tone restores bmpCurrBg by copying the untouched original over
        /// it.
        /// </summary>
        private void toolStripMenuItemBgNormal_Click(object sender, EventArgs e) {
            if (this.bmpOriginal != null) {
                this.EditorColorTones_Button.Image = ((ToolStripMenuItem)sender).Image;

                PinnedBitmap.Copy(this.bmpOriginal, this.bmpCurrBg);
                this.PaintPicture();
                this.pictureBox.Focus();
            }
        }

        private void toolStripMenuItemBgGray_Click(object sender, EventArgs e) {
            if (this.bmpOriginal != null) {
                this.EditorColorTones_Button.Image = ((ToolStripMenuItem)sender).Image;

                // Grey and sepia always start from a fresh copy of the original, so switching
                // between tones never stacks one filter on another. The whole image is processed.
                PinnedBitmap.Copy(this.bmpOriginal, this.bmpCurrBg);
                Process24BppRgbBitmaps(this.bmpCurrBg, 0, 0, this.bmpCurrBg.Image.Width, this.bmpCurrBg.Image.Height, PixelsToGrayscale);
                this.PaintPicture();
                this.pictureBox.Focus();
            }
        }

        private void toolStripMenuItemBgSepia_Click(object sender, EventArgs e) {
            if (this.bmpOriginal != null) {
                this.EditorColorTones_Button.Image = ((ToolStripMenuItem)sender).Image;

                PinnedBitmap.Copy(this.bmpOriginal, this.bmpCurrBg);
                Process24BppRgbBitmaps(this.bmpCurrBg, 0, 0, this.bmpCurrBg.Image.Width, this.bmpCurrBg.Image.Height, PixelsToSepia);
                this.PaintPicture();
                this.pictureBox.Focus();
            }
        }

        private void EditorZoom_Button_MouseDown(object sender, MouseEventArgs e) {
            this.contextMenuStripZoom.Show(EditorZoom_Button.PointToScreen(e.Location));
        }

        /// <summary>
        /// The picture starts fitted to the window, which also sets fit mode so resizes keep
        /// refitting.
        /// </summary>
        private void InitializeZoom() {
            this.toolStripMenuItemZoomFit_Click(this, EventArgs.Empty);
        }

        /// <summary>
        /// Refitting on resize happens only in fit mode; a manual zoom level is kept across window
        /// resizes.
        /// </summary>
        private void Zoom_ResizeHandler() {
            if (this.bImageIsFitToWindow) {
                this.toolStripMenuItemZoomFit_Click(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// A picture smaller than the viewport is centred. Math.Max pins a larger picture at 0 so
        /// that it scrolls from its top-left corner.
        /// </summary>
        private void CenterPictureBox() {
            this.pictureBox.Left = Math.Max(0, (this.pictureBoxPanel.ClientSize.Width - this.pictureBox.Width) / 2);
            this.pictureBox.Top = Math.Max(0, (this.pictureBoxPanel.ClientSize.Height - this.pictureBox.Height) / 2);
        }
        /// <summary>
        /// Math.Abs(int.MinValue) throws OverflowException, so the input is first clamped to
        /// -int.MaxValue. For example, int.MinValue becomes -2147483647 and then 2147483647.
        /// </summary>
        static int SafeAbs(int x)
        {
            return Math.Abs(Math.Max(x, -int.MaxValue));
        }
        private void ZoomToRatio(float fRatio) {
            if (bmpOriginal != null) {
                // The ratio is never below the fit ratio, so the image cannot shrink smaller than
                // the window. For example, a requested 0.45 against a fit ratio of 0.5 becomes
                // 0.5. The 0.1 fallback covers a fit ratio of 0, such as a zero-sized panel.
                fRatio = Math.Max(fRatio, CurrentZoomToFitRatio);

                if (fRatio <= 0.0f)
                    fRatio = 0.1f;

                this.fLastZoomRatio = fRatio;

                var originalSize = bmpOriginal.Image.Size;
                var newSize = new Size((int)(originalSize.Width * fRatio), (int)(originalSize.Height * fRatio));

                // The scroll position is kept as a fraction of the current picture size, so the
                // same region stays in view after resizing. AutoScrollPosition reads back
                // negative, so a position of -300 on a width of 1200 gives -0.25, which at a new
                // width of 2400 becomes -600 and SafeAbs turns into 600 for the setter.
                PointF scrollPercent = new PointF((float)pictureBoxPanel.AutoScrollPosition.X / (float)pictureBox.Width, (float)pictureBoxPanel.AutoScrollPosition.Y / (float)pictureBox.Height);

                // Scrolling is reset before the resize and the centring, so the new bounds are
                // laid out from the origin.
                this.pictureBoxPanel.AutoScrollPosition = Point.Empty;
                this.pictureBox.Size = newSize;
                CenterPictureBox();
                Point scrollOffset = new Point((int)(scrollPercent.X * newSize.Width), (int)(scrollPercent.Y * newSize.Height));
                this.pictureBoxPanel.AutoScrollPosition = new Point(SafeAbs(scrollOffset.X), SafeAbs(scrollOffset.Y));

                // The algorithms are reinitialised after pictureBox has its new size, and only
                // then is the picture repainted.
                InitializeAlgorithms();
                this.PaintPicture();
            }
        }

        /// <summary>
        /// The largest ratio at which the whole image fits is the smaller of the height and width
        /// ratios. For example, an 800×600 panel and a 1600×1600 image give min(0.375, 0.5) =
        /// 0.375. Without an image the ratio is 0.
        /// </summary>
        private float CurrentZoomToFitRatio {
            get {
                if (this.bmpOriginal == null)
                    return 0;

                return Math.Min(this.pictureBoxPanel.ClientSize.Height / (float)this.bmpOriginal.Image.Height, this.pictureBoxPanel.ClientSize.Width / (float)this.bmpOriginal.Image.Width);
            }
        }
        /// <summary>
        /// Manual zoom leaves fit mode and steps by fSizeChangeOnZoom from the current factor;
        /// ZoomToRatio applies the lower bound.
        /// </summary>
        private void toolStripMenuItemZoomIn_Click(object sender, EventArgs e) {
            this.bImageIsFitToWindow = false;
            ZoomToRatio(this.CurrentZoomFactor + fSizeChangeOnZoom);
        }

        private void toolStripMenuItemZoomOut_Click(object sender, EventArgs e) {
            this.bImageIsFitToWindow = false;
            ZoomToRatio(this.CurrentZoomFactor - fSizeChangeOnZoom);
        }

        /// <summary>
        /// Actual size still goes through the fit-ratio clamp, so an image smaller than the window
        /// is enlarged to fit rather than shown at 1.0.
        /// </summary>
        private void toolStripMenuItemZoomOrig_Click(object sender, EventArgs e) {
            this.bImageIsFitToWindow = false;
            ZoomToRatio(1.0f);
        }

        private void toolStripMenuItemZoomFit_Click(object sender, EventArgs e) {
            this.bImageIsFitToWindow = true;
            ZoomToRatio(this.CurrentZoomToFitRatio);
        }

        /// <summary>
        /// Temporarily zooms so the image fits within width×height, copies bmpDisplayed scaled to
        /// exactly that size and then restores the previous ratio. For example, a 4000×3000 image
        /// exported at 800×800 zooms to min(0.2, 0.267) = 0.2. A target with a different aspect
        /// ratio is stretched, and ZoomToRatio may raise the ratio to the panel's fit ratio first.
        /// </summary>
        internal Bitmap ExportEditedImage(int width, int height) {
            if (this.bmpOriginal == null)
                return null;

            float lastZoomRatio = this.fLastZoomRatio;

            float newZoomRatio = Math.Min(width / (float)this.bmpOriginal.Image.Size.Width, height / (float)this.bmpOriginal.Image.Size.Height);
            ZoomToRatio(newZoomRatio);
            
            var result = new Bitmap(this.bmpDisplayed, new Size(width, height));

            ZoomToRatio(lastZoomRatio);

            return result;
        }

        /// <summary>
        /// Subscribers are attached directly to the export button's Click, so they receive the
        /// button as sender.
        /// </summary>
        public event EventHandler TakeEditorImageSnapshot {
            add => this.ExportDrawnImage_Button.Click += value;
            remove => this.ExportDrawnImage_Button.Click -= value;
        }

        /// <summary>
        /// Builds a hidden, bold warning label and inserts it at the safety-factor label's row,
        /// which moves that row and every row after it down by one.
        /// </summary>
        void InitCustomVelocityLimitsWarning()
        {
            customVelocityLimitsWarningLabel = new Label() { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, AutoSize = true, ForeColor = StatusLabel.Colors.Warning_Foreground, Padding = new Padding(0, 0, 0, 1), Margin = new Padding(0, 0, 0, 10), Text = CsvTranslations.Get("VelocityPanel", "CustomVelocityLimitsWarning_Label") };
            customVelocityLimitsWarningLabel.Font = new Font(customVelocityLimitsWarningLabel.Font, FontStyle.Bold);
            customVelocityLimitsWarningLabel.Visible = false;
            var safetyFactorRowIndex = TableLayoutPanel_LeftSide.GetRow(SafetyFactor_Label);
            InsertLeftTableRow(customVelocityLimitsWarningLabel, safetyFactorRowIndex);
        }

        void InsertLeftTableRow(Control control, int rowIndex)
        {
            // Layout is suspended across all the moves and resumed in finally, so an exception
            // still leaves the table laying itself out.
            this.TableLayoutPanel_LeftSide.SuspendLayout();
            try
            {
                // Each control is paired with its current row, and those at or after the insertion
                // row are moved down starting from the bottom. For example, inserting at row 3
                // with controls in rows 3, 4 and 5 moves them 5→6, then 4→5, then 3→4, freeing row
                // 3 for the new control in column 0.
                var controlsWithRowIndices = TableLayoutPanel_LeftSide.Controls.Cast<Control>().Select(ctrl => Tuple.Create(ctrl, TableLayoutPanel_LeftSide.GetRow(ctrl))).ToArray();
                var controlsWithAfterRowIndices = controlsWithRowIndices.Where(t => t.Item2 >= rowIndex).OrderByDescending(t => t.Item2).ToList();
                controlsWithAfterRowIndices.ForEach(t => SetLeftTableRow(t.Item1, t.Item2 + 1));
                TableLayoutPanel_LeftSide.Controls.Add(control, 0, rowIndex);
            }
            finally
            {
                this.TableLayoutPanel_LeftSide.ResumeLayout();
            }
        }

        /// <summary>
        /// Before assigning the row, AutoSize row styles are added and RowCount is synced until the
        /// table has that row.
        /// </summary>
        void SetLeftTableRow(Control control, int rowIndex)
        {
            while (rowIndex >= TableLayoutPanel_LeftSide.RowStyles.Count)
            {
                TableLayoutPanel_LeftSide.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                TableLayoutPanel_LeftSide.RowCount = TableLayoutPanel_LeftSide.RowStyles.Count;
            }
            TableLayoutPanel_LeftSide.SetRow(control, rowIndex);
        }

        internal void SetCustomVelocityLimitsWarning(bool warningVisible)
        {
            // The label text is fetched from the translations on every call, and the visibility
            // follows warningVisible.
            this.TryBeginInvokeIfRequired(() =>
            {
                customVelocityLimitsWarningLabel.Text = CsvTranslations.Get("VelocityPanel", "CustomVelocityLimitsWarning_Label");
                customVelocityLimitsWarningLabel.Visible = warningVisible;

                // With the debug unlock setting on, a visible warning gets a fixed English text
                // and the safety-factor label is hidden; hiding the warning shows that label
                // again.
                if (DebugAppSettings.UnlockVelocityLimits.Value)
                {
                    if (warningVisible)
                    {
                        customVelocityLimitsWarningLabel.Text = "Velocity limits unlocked: no safety factor";
                    }
                    this.SafetyFactor_Label.Visible = !warningVisible;
                }
            });
        }

        /// <summary>
        /// The payload pairs the panel with the direction, true meaning clockwise.
        /// </summary>
        internal event Action<(EvaluationPanel, bool)> RotateButtonClicked;
        
        private void EditorRotateCCW_Button_Click(object sender, EventArgs e)
        {
            RotateImage(clockwise: false);
        }

        private void EditorRotateCW_Button_Click(object sender, EventArgs e)
        {
            RotateImage(clockwise: true);
        }

        /// <summary>
        /// Rotation is refused while any drawn algorithm exists, and the user is told to clear the
        /// drawings first. A null list counts as empty, so rotation goes ahead.
        /// </summary>
        private void RotateImage(bool clockwise)
        {
            if (algorithms?.Count > 0)
            {
                var result = MessageBox.Show(this.FindForm(), translator.Get("EvaluationPanel", "ClearBeforeRotationMsgBox_Text"), translator.Get("Common", "Warning"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            RotateButtonClicked?.Invoke((this, clockwise));
        }
        #endregion
    }
}
