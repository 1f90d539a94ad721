/*
 * Provides the tree-evaluation side of the panel: the tilt-direction combo box and its manual
 * dialog, read-only tree result numerics and layer-detail labels fed in metric units, the
 * collapsible image container, and an image editor. The editor keeps three bitmaps: an original, a
 * working background and a displayed copy. Measuring algorithms draw onto the displayed copy and
 * receive mouse input mapped from screen to image pixels. SetSelectedImage must run before
 * painting or mouse handling, because PaintPicture, the zoom helpers and InitializeAlgorithm all
 * dereference those bitmaps and the algorithm collection. StopCurrentAlgorithm runs before any
 * image change or resize so a running algorithm never works against stale bitmaps or geometry.
 */
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Content;
using Zennorio.Evaluation;
using Zennorio.F3DModel.Evaluation;
using Zennorio.Log;
using Zennorio.Model;
using Zennorio.Model.Units;
using Zennorio.OldCommon.Translation;
using Zennorio.Properties;
using Zennorio.Utils;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Force = Zennorio.Model.Units.Force;
using Length = Zennorio.Model.Units.Length;
using Pressure = Zennorio.Model.Units.Pressure;
using Mass = Zennorio.Model.Units.Mass;
using Torque = Zennorio.Model.Units.Torque;

#nullable enable
namespace Zennorio.Gui
{
  public partial class EvaluationPanel : UserControl, IActivateable, ITranslatable
  {
    /// <summary>
    /// For any preset option, the stored direction is rebuilt from the preset's azimuth converted
    /// to old degrees. Manual leaves the stored value alone so the dialog's value survives. Items
    /// are refreshed and listeners notified in every case.
    /// </summary>
    private void TiltDirection_ComboBox_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (SelectedTiltDirectionOption != TreeTiltDirection.BasicOptions.Manual)
      {
        var azimuthDegrees = TreeTiltDirection.ToAzimuthDegrees(SelectedTiltDirectionOption);
        TiltDirectionInOldDegrees = TreeTiltDirection.ToOldDegrees(azimuthDegrees);
      }

      UpdateTiltDirectionComboBoxItems();
      tiltDirectionChangedHandlers?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Only user picks reach this handler. The option is captured before the dialog because each
    /// UpdateTiltDirectionComboBoxSelection call below can move the selected item away from Manual.
    /// </summary>
    private void TiltDirection_ComboBox_SelectionChangeCommitted(object sender, EventArgs e)
    {
      // This will be true only if user selects Manual in combo box.
      var selOption = SelectedTiltDirectionOption;
      if (selOption == TreeTiltDirection.BasicOptions.Manual)
      {
        // Run the Manual Tilt Direction Dialog
        var manualForm = new ManualTiltDirectionForm();
        manualForm.Owner = FindForm();
        manualForm.SetupTranslationAndMeasurement(translator, unitsService);

        // Set values for the form.
        manualForm.TiltDirectionInOldDegrees = TreeTiltDirection.ToOldDegrees(currentTiltDirectionInAzimuthDegrees);

        // Modal, so the code below runs only after the dialog closes.
        var form_res = manualForm.ShowDialog();
        if (form_res == DialogResult.OK)
        {
          // A dialog that returns OK but with no value keeps the previous direction; the selection
          // is still resynced to match it.
          if (manualForm.TiltDirectionInOldDegrees != null)
          {
            TiltDirectionInOldDegrees = manualForm.TiltDirectionInOldDegrees.Value;
            // Set Manual correctly.
            UpdateTiltDirectionComboBoxSelection();
          }
          else
          {
            UpdateTiltDirectionComboBoxSelection();
          }
        }
        else
        {
          // Revert selection
          UpdateTiltDirectionComboBoxSelection();
        }
      }

      // This will be true if the combo box ORIGINALLY had Manual selected,
      // OR if it NOW has manual selected.
      var currOption = SelectedTiltDirectionOption;

      // The item list is rebuilt whenever Manual was chosen or is now selected, covering both
      // entering and leaving Manual.
      if (selOption == TreeTiltDirection.BasicOptions.Manual
        || currOption == TreeTiltDirection.BasicOptions.Manual)
      {
        UpdateTiltDirectionComboBoxItems();
      }
    }

    /// <summary>
    /// All four numerics are display-only outputs: text is read-only and spin buttons are hidden,
    /// so values arrive only through the setters below.
    /// </summary>
    private void InitTreeNumerics()
    {
      // Each numeric is placed beside its caption label.
      CrownF_UnitNumeric.AddNextTo(
        CrownF_Label,
        1, 1);
      CrownF_UnitNumeric.IncrementInSI = 0.1;
      CrownF_UnitNumeric.MaximumInSI = 999999999;
      CrownF_UnitNumeric.SetMargin(UnitNumericMargin);
      CrownF_UnitNumeric.IsTextReadOnly = true;
      CrownF_UnitNumeric.ShowButtons = false;
      CrownF_UnitNumeric.SetMinimumSize(UnitNumericMinimumWidth, 0);

      CalculatedTreeCenterHeight_UnitNumeric.AddNextTo(
        CalculatedTreeCenterHeight_Label,
        1, 1);
      CalculatedTreeCenterHeight_UnitNumeric.DecimalPlaces = 1;
      CalculatedTreeCenterHeight_UnitNumeric.IncrementInSI = 0.1;
      CalculatedTreeCenterHeight_UnitNumeric.MaximumInSI = 9999;
      CalculatedTreeCenterHeight_UnitNumeric.SetMargin(UnitNumericMargin);
      CalculatedTreeCenterHeight_UnitNumeric.IsTextReadOnly = true;
      CalculatedTreeCenterHeight_UnitNumeric.ShowButtons = false;
      CalculatedTreeCenterHeight_UnitNumeric.SetMinimumSize(UnitNumericMinimumWidth, 0);

      // Unlike the other three, the drag factor gets no MaximumInSI here.
      DragFactor_UnitNumeric.AddNextTo(
        DragFactor_Label,
        1, 1);
      DragFactor_UnitNumeric.DecimalPlaces = 2;
      DragFactor_UnitNumeric.IncrementInSI = 0.1;
      DragFactor_UnitNumeric.SetMargin(UnitNumericMargin);
      DragFactor_UnitNumeric.IsTextReadOnly = true;
      DragFactor_UnitNumeric.ShowButtons = false;
      DragFactor_UnitNumeric.SetMinimumSize(UnitNumericMinimumWidth, 0);

      YieldStrength_UnitNumeric.AddNextTo(
        YieldStrength_Label,
        1, 1);
      YieldStrength_UnitNumeric.DecimalPlaces = 1;
      YieldStrength_UnitNumeric.IncrementInSI = 0.1;
      YieldStrength_UnitNumeric.MaximumInSI = 9999999999;
      YieldStrength_UnitNumeric.SetMargin(UnitNumericMargin);
      YieldStrength_UnitNumeric.IsTextReadOnly = true;
      YieldStrength_UnitNumeric.ShowButtons = false;
      YieldStrength_UnitNumeric.SetMinimumSize(UnitNumericMinimumWidth, 0);
    }

    /// <summary>
    /// Binds each tree numeric to the shared unitsService and a unit group, so the shown unit
    /// follows the service while stored values stay in SI. The drag factor uses the scalar group.
    /// </summary>
    private void SetupTreeUnits()
    {
      CrownF_UnitNumeric.UnitsService = unitsService;
      CrownF_UnitNumeric.UnitGroup =
        Force.Newton_PoundForceGroup.Default;

      CalculatedTreeCenterHeight_UnitNumeric.UnitsService = unitsService;
      CalculatedTreeCenterHeight_UnitNumeric.UnitGroup =
        Length.MetreFootGroup.Default;

      DragFactor_UnitNumeric.UnitsService = unitsService;
      DragFactor_UnitNumeric.UnitGroup =
        ScalarGroup.Default;

      YieldStrength_UnitNumeric.UnitsService = unitsService;
      YieldStrength_UnitNumeric.UnitGroup =
        Pressure.MegaPascal_PoundPerSquareInchGroup.Default;
    }

    /// <summary>
    /// Callers always work in newtons. The setter converts a metric value to SI before storing it,
    /// and the getter converts the stored SI value back to the group's metric unit.
    /// </summary>
    internal double CalculatedCrownForceInNewtons
    {
      get
      {
        var siValue = CrownF_UnitNumeric.ValueInSI;

        var magnitude = Force.Newton_PoundForceGroup.Default.ConvertToUnit(
          MeasurementSystem.Metric, siValue);

        return magnitude;
      }
      set
      {
        var siValue = Force.Newton_PoundForceGroup.Default
          .ConvertToSI(MeasurementSystem.Metric, value);

        CrownF_UnitNumeric.ValueInSI = siValue;
      }
    }

    internal double CalculatedTreeCenterHeightInMeters
    {
      set
      {
        var siValue = Length.MetreFootGroup.Default
          .ConvertToSI(MeasurementSystem.Metric, value);

        CalculatedTreeCenterHeight_UnitNumeric.ValueInSI = siValue;
      }
    }

    /// <summary>
    /// Passed straight through as SI with no conversion; null goes to the nullable value property.
    /// </summary>
    internal double? DragFactor
    {
      set
      {
        DragFactor_UnitNumeric.NullableValueInSI = value;
      }
    }

    internal double YieldStrengthInMPa
    {
      set
      {
        var siValue = Pressure.MegaPascal_PoundPerSquareInchGroup.Default
          .ConvertToSI(MeasurementSystem.Metric, value);

        YieldStrength_UnitNumeric.ValueInSI = siValue;
      }
    }

    /// <summary>
    /// Safety factor and decayed-area ratio show a fixed "%" unit. Risk rating gets neither a unit
    /// group nor a unit here, because its text is set directly through FixedValue.
    /// </summary>
    private void InitLayerDetailsLabels()
    {
      LayerSafetyFactor_UnitLabel.AddNextTo(
        LayerSafetyFactor_Label,
        1, 1);
      LayerSafetyFactor_UnitLabel.SetMargin(UnitLabelMargin);
      LayerSafetyFactor_UnitLabel.FixedUnit = "%";

      RiskRating_UnitLabel.AddNextTo(
        RiskRating_Label,
        1, 1);
      RiskRating_UnitLabel.SetMargin(UnitLabelMargin);

      DecayedAreaRatio_UnitLabel.AddNextTo(
        DecayedAreaRatio_Label,
        1, 1);
      DecayedAreaRatio_UnitLabel.SetMargin(UnitLabelMargin);
      DecayedAreaRatio_UnitLabel.FixedUnit = "%";

      AvgWallThickness_UnitLabel.AddNextTo(
        AvgWallThickness_Label,
        1, 1);
      AvgWallThickness_UnitLabel.SetMargin(UnitLabelMargin);
      AvgWallThickness_UnitLabel.DecimalPlaces = 2;

      WeightAboveLayer_UnitLabel.AddNextTo(
        WeightAboveLayer_Label,
        1, 1);
      WeightAboveLayer_UnitLabel.SetMargin(UnitLabelMargin);

      M_UnitLabel.AddNextTo(M_Label,
        1, 1);
      M_UnitLabel.SetMargin(UnitLabelMargin);

      MaxStress_UnitLabel.AddNextTo(
        MaxStress_Label,
        1, 1);
      MaxStress_UnitLabel.SetMargin(UnitLabelMargin);
    }

    /// <summary>
    /// Toggles the same four labels as the method below. Decayed-area ratio, wall thickness and
    /// weight-above-layer stay as they are in both.
    /// </summary>
    private void LayerDetails_ShowAllLabels()
    {
      LayerSafetyFactor_UnitLabel.Visible = true;
      RiskRating_UnitLabel.Visible = true;
      M_UnitLabel.Visible = true;
      MaxStress_UnitLabel.Visible = true;
    }

    private void LayerDetails_ShowInsufficientDataLabels()
    {
      LayerSafetyFactor_UnitLabel.Visible = false;
      RiskRating_UnitLabel.Visible = false;
      M_UnitLabel.Visible = false;
      MaxStress_UnitLabel.Visible = false;
    }

    /// <summary>
    /// Only four layer labels get a unit group. The two "%" labels and the risk rating rely on the
    /// fixed units and values set in InitLayerDetailsLabels.
    /// </summary>
    private void SetupLayerDetails()
    {
      AvgWallThickness_UnitLabel.UnitsService = unitsService;
      AvgWallThickness_UnitLabel.UnitGroup =
        ScalarGroup.Default;

      WeightAboveLayer_UnitLabel.UnitsService = unitsService;
      WeightAboveLayer_UnitLabel.UnitGroup =
        Mass.KilogramPoundGroup.Default;

      M_UnitLabel.UnitsService = unitsService;
      M_UnitLabel.UnitGroup =
        Torque.NewtonMetre_InchPoundForceGroup.Default;

      MaxStress_UnitLabel.UnitsService = unitsService;
      MaxStress_UnitLabel.UnitGroup =
        Pressure.MegaPascal_PoundPerSquareInchGroup.Default;
      MaxStress_UnitLabel.DecimalPlaces = 2;
    }

    /// <summary>
    /// NaN acts as "no result": it hides both the safety factor and its risk rating. Any other
    /// value shows both, and the rating text is derived from the same number.
    /// </summary>
    internal double LayerSafetyFactor
    {
      set
      {
        if (double.IsNaN(value))
        {
          LayerSafetyFactor_UnitLabel.Visible = false;
          RiskRating_UnitLabel.Visible = false;
        }
        else
        {
          LayerSafetyFactor_UnitLabel.Visible = true;
          RiskRating_UnitLabel.Visible = true;
          LayerSafetyFactor_UnitLabel.ValueInSI = value;
          RiskRating_UnitLabel.FixedValue = evalTranslations.ToRiskRating(value);
        }
      }
    }

    internal double DecayedAreaRatio
    {
      set
      {
        DecayedAreaRatio_UnitLabel.ValueInSI = value;
      }
    }

    internal double AvgWallThickness
    {
      set
      {
        AvgWallThickness_UnitLabel.ValueInSI = value;
      }
    }

    internal double WeightAboveLayerInKilograms
    {
      set
      {
        var siValue = Mass.KilogramPoundGroup.Default
          .ConvertToSI(MeasurementSystem.Metric, value);

        WeightAboveLayer_UnitLabel.ValueInSI = siValue;
      }
    }

    internal double MInNewtonMetres
    {
      set
      {
        var siValue = Torque.NewtonMetre_InchPoundForceGroup.Default
          .ConvertToSI(MeasurementSystem.Metric, value);

        M_UnitLabel.ValueInSI = siValue;
      }
    }

    internal double MaxStressInMPa
    {
      set
      {
        var siValue = Pressure.MegaPascal_PoundPerSquareInchGroup.Default
          .ConvertToSI(MeasurementSystem.Metric, value);

        MaxStress_UnitLabel.ValueInSI = siValue;
      }
    }

    /// <summary>
    /// Docks the editor's control inside the group box with a 6 px left and right inset, a 19 px
    /// top offset and a 6 px bottom inset. For example, a 300x200 client area gives a control of
    /// 288x175. The four-side anchor then keeps those insets as the box resizes.
    /// </summary>
    private void SetupImageContainerEditor(
      IImageContainerContentEditor editor)
    {
      Ensure.IsNotNull(editor, "editor");
      Ensure.IsNotDisposed(editor, "editor");

      image_container_editor = editor;
      gBoxImageContainer.Controls.Add(image_container_editor.Control);
      image_container_editor.Control.Left = 6;
      image_container_editor.Control.Top = 19;
      image_container_editor.Control.Width = gBoxImageContainer.ClientSize.Width - image_container_editor.Control.Left * 2;
      image_container_editor.Control.Height = gBoxImageContainer.ClientSize.Height - image_container_editor.Control.Top - image_container_editor.Control.Left;
      image_container_editor.Control.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
    }

    /// <summary>
    /// Shrinks the container so it ends just below the expand button, including that button's
    /// bottom margin and the box's bottom padding. The height it frees is handed to gBoxEditor,
    /// which moves up. For example, a 400 px client height collapsing to 40 px grows the editor box
    /// by 360 px.
    /// </summary>
    private void btnImgContainerCollapse_Click(object sender, EventArgs e)
    {
      btnImgContainerExpand.Visible = true;
      btnImgContainerCollapse.Visible = false;

      var targetSize = new Size(
        gBoxImageContainer.ClientSize.Width,
        btnImgContainerExpand.Top + btnImgContainerExpand.Height + btnImgContainerExpand.Margin.Bottom + gBoxImageContainer.Padding.Bottom);
      var removedHeight = gBoxImageContainer.ClientSize.Height - targetSize.Height;

      gBoxImageContainer.ClientSize = targetSize;

      // adjust bottom groupbox via-a-vi image container groupbox
      gBoxEditor.Top = gBoxImageContainer.Bottom + gBoxImageContainer.Margin.Bottom + gBoxEditor.Margin.Top;
      gBoxEditor.Height += removedHeight;

      // Layout is forced before rezooming so the picture box's client size is current.
      // Fit-to-window mode recomputes the fit ratio; otherwise the last manual ratio is reapplied.
      gBoxImageContainer_SizeChanged(this, EventArgs.Empty);

      pictureBoxPanel.PerformLayout();
      if (bImageIsFitToWindow)
      {
        ZoomToRatio(CurrentZoomToFitRatio);
      }
      else
      {
        ZoomToRatio(fLastZoomRatio);
      }
    }

    /// <summary>
    /// Restores the stored expanded height and moves gBoxEditor down to sit below it.
    /// </summary>
    private void btnImgContainerExpand_Click(object sender, EventArgs e)
    {
      btnImgContainerCollapse.Visible = true;
      btnImgContainerExpand.Visible = false;

      var targetSize = new Size(
        gBoxImageContainer.ClientSize.Width,
        iExpandedImgContainerBoxHeight);

      gBoxImageContainer.ClientSize = targetSize;

      // adjust bottom groupbox via-a-vi image container groupbox
      gBoxEditor.Top = gBoxImageContainer.Bottom + gBoxImageContainer.Margin.Bottom + gBoxEditor.Margin.Top;

      // Same rezoom sequence as in the collapse handler.
      gBoxImageContainer_SizeChanged(this, EventArgs.Empty);

      pictureBoxPanel.PerformLayout();
      if (bImageIsFitToWindow)
      {
        ZoomToRatio(CurrentZoomToFitRatio);
      }
      else
      {
        ZoomToRatio(fLastZoomRatio);
      }
    }

    #region editing image

    /// <summary>
    /// Indicates whether an image is currently being edited
    /// </summary>
    internal bool IsEditingImage
    {
      // True from SetSelectedImage until ClearSelectedImage, because those are the two places in
      // this code that set the picture box image.
      get { return null != pictureBox.Image; }
    }

    /// <summary>
    /// Retrieves the original size of the currently edited image
    /// </summary>
    internal Size OriginalImageSize
    {
      get
      {
        // Guards against calling this with no image loaded, since bmpOriginal is null then.
        Ensure.IsNotNull(bmpOriginal, nameof(bmpOriginal));

        return bmpOriginal.Image.Size;
      }
    }

    /// <summary>
    /// Retrieves the current size of the currently edited image
    /// </summary>
    internal Size CurrentImageSize
    {
      get
      {
        Ensure.IsNotNull(pictureBox.Image, "pictureBox.Image");

        // Returns the picture box's size rather than a bitmap size, so the result follows zoom and
        // layout, not image pixels.
        return pictureBox.Size;
      }
    }

    /// <summary>
    /// Clears the currently selected image from the editor and removes associated resources.
    /// </summary>
    internal void ClearSelectedImage()
    {
      // Any running algorithm is stopped first so it cannot paint into bitmaps that are disposed
      // below.
      StopCurrentAlgorithm();

      // Captured before clearing so the change event fires only when an image was actually
      // removed.
      var hadSelectedImage = null != pictureBox.Image;
      pictureBox.Image = null;

      algorithms = null;

      if (null != bmpOriginal)
      {
        bmpOriginal.Dispose();
        bmpOriginal = null;
      }
      if (null != bmpCurrBg)
      {
        bmpCurrBg.Dispose();
        bmpCurrBg = null;
      }
      if (null != bmpDisplayed)
      {
        bmpDisplayed.Dispose();
        bmpDisplayed = null;
      }

      EditorRotateCCW_Button.Enabled = false;
      EditorRotateCW_Button.Enabled = false;
      EditorZoom_Button.Enabled = false;
      EditorVisibility_Button.Enabled = false;
      EditorColorTones_Button.Enabled = false;

      ExportDrawnImage_Button.Enabled = false;

      if (hadSelectedImage)
      {
        RaiseDrawnCrownAreaChanged();
      }
    }

    /// <summary>
    /// Sets the selected image to the specified <paramref name="image"/> and the individual
    /// measurement algorithm used on it to the specified <paramref name="algorithms"/>.
    /// </summary>
    internal void SetSelectedImage(
      Image image,
      PictureBoxAlgorithmCollection algorithms)
    {
      // Builds three independent copies so the caller's image is never drawn on. bmpOriginal keeps
      // the untouched pixels. bmpCurrBg is a pinned copy of bmpOriginal that serves as the repaint
      // background. bmpDisplayed is what algorithms draw onto and the picture box shows. The
      // bitmaps must exist before InitializeAlgorithms, which reads bmpOriginal's size.
      StopCurrentAlgorithm();

      this.bmpOriginal = MakePinnedCopyOf(image);
      this.bmpCurrBg = MakePinnedCopyOf(bmpOriginal);
      bmpDisplayed = MakeCopyOf(image);
      pictureBox.Image = bmpDisplayed;
      this.algorithms = algorithms;

      InitializeAlgorithms();

      EditorRotateCCW_Button.Enabled = true;
      EditorRotateCW_Button.Enabled = true;
      EditorZoom_Button.Enabled = true;
      InitializeZoom();
      UpdateVisibilityMenu();
      EditorVisibility_Button.Enabled = true;
      EditorColorTones_Button.Image = toolStripMenuItemBgNormal.Image;
      EditorColorTones_Button.Enabled = true;

      // Export is available only when there is at least one algorithm to draw.
      ExportDrawnImage_Button.Enabled = (this.algorithms.Count != 0);

      PaintPicture();

      // With algorithms present the crown model switches to Drawn, and all three drawn
      // measurements are announced so listeners can recompute.
      if (this.algorithms?.Count > 0)
      {
        SelectedCrownModel = CrownModel.Drawn;

        RaiseDrawnCrownAreaChanged();
        RaiseDrawnRefLengthChanged();
        RaiseDrawnTreeTiltChanged();
      }
    }

    #endregion

    #region Zooming functions

    /// <summary>
    /// Any resize stops the running algorithm before zoom is recomputed, so no drag continues
    /// against changed screen geometry.
    /// </summary>
    private void EvaluationPanel_SizeChanged(object? sender, EventArgs e)
    {
      StopCurrentAlgorithm();
      Zoom_ResizeHandler();
    }

    /// <summary>
    /// Panel resizes go through the same stop-and-rezoom path.
    /// </summary>
    private void pictureBoxPanel_Resize(object? sender, EventArgs e)
    {
      EvaluationPanel_SizeChanged(this, EventArgs.Empty);
    }

    #endregion

    #region Mouse Events

    /// <summary>
    /// Mouse input reaches only the running algorithm, in image pixel coordinates. The algorithm
    /// can return a new cursor and request a repaint. The move and up handlers below follow the
    /// same pattern.
    /// </summary>
    private void pictureBox_MouseDown(object? sender, MouseEventArgs e)
    {
      if (null != currAlgorithm)
      {
        var newCursor = currAlgorithm.HandleMouseDown(
          ZoomedPointToAbsolute(e.Location),
          out var paintNeeded);
        if (null != newCursor)
        {
          pictureBox.Cursor = newCursor;
        }
        if (paintNeeded)
        {
          PaintPicture();
        }
      }
    }

    private void pictureBox_MouseMove(object? sender, MouseEventArgs e)
    {
      if (null != currAlgorithm)
      {
        var newCursor = currAlgorithm.HandleMouseMove(
          ZoomedPointToAbsolute(e.Location),
          out var paintNeeded);
        if (null != newCursor)
        {
          pictureBox.Cursor = newCursor;
        }
        if (paintNeeded)
        {
          PaintPicture();
        }
      }
    }

    private void pictureBox_MouseUp(object? sender, MouseEventArgs e)
    {
      if (null != currAlgorithm)
      {
        var newCursor = currAlgorithm.HandleMouseUp(
          ZoomedPointToAbsolute(e.Location),
          out var paintNeeded);
        if (null != newCursor)
        {
          pictureBox.Cursor = newCursor;
        }
        if (paintNeeded)
        {
          PaintPicture();
        }
      }
    }

    #endregion

    #region Painting

    /// <summary>
    /// Each repaint starts from the background copy, so earlier overlays are erased rather than
    /// accumulated. All shapes from every algorithm are drawn before any text, which keeps labels
    /// on top of all lines. Reassigning the image makes the picture box show the updated bitmap.
    /// </summary>
    private void PaintPicture()
    {
      pictureBox.SuspendLayout();

      using (var g = Graphics.FromImage(bmpDisplayed))
      {
        g.CompositingQuality = CompositingQuality.HighQuality;
        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
        g.SmoothingMode = SmoothingMode.AntiAlias;

        g.DrawImageUnscaledAndClipped(bmpCurrBg.Image, new Rectangle(Point.Empty, bmpCurrBg.Image.Size));

        foreach (var alg in algorithms)
        {
          alg.PaintShapes(g);
        }
        foreach (var alg in algorithms)
        {
          alg.PaintText(g);
        }
      }
      pictureBox.ResumeLayout();

      pictureBox.Image = bmpDisplayed;
    }

    #endregion

    #region Helper functions

    /// <summary>
    /// Uses the smaller of the width and height ratios, which keeps the aspect ratio when the image
    /// is fitted. For example, a 400x300 client area with an 800x400 bitmap gives min(0.5, 0.75) =
    /// 0.5.
    /// </summary>
    private float CurrentZoomFactor
    {
      get
      {
        var cs = pictureBox.ClientSize;
        return Math.Min((float)cs.Width / (float)bmpDisplayed.Width, (float)cs.Height / (float)bmpDisplayed.Height);
      }
    }

    /// <summary>
    /// Undoes the centered zoom. The drawn image is centered, so half the unused space is
    /// subtracted before dividing by the factor. Using the example above, the drawn size is 400x200
    /// and the offset is (0,50), so a click at (100,150) maps to (200,200). Results are clamped to
    /// 0..Width and 0..Height inclusive, so an edge click can equal the width or height.
    /// </summary>
    private Point ZoomedPointToAbsolute(Point zoomed)
    {
      var factor = CurrentZoomFactor;
      var cs = pictureBox.ClientSize;
      var tsize = new Size((int)(bmpDisplayed.Width * factor), (int)(bmpDisplayed.Height * factor));
      var offset = new Point(
        (int)((cs.Width - tsize.Width) / 2f),
        (int)((cs.Height - tsize.Height) / 2f));
      var p = new Point(
        (int)((zoomed.X - offset.X) / factor),
        (int)((zoomed.Y - offset.Y) / factor));
      return new Point(
        Math.Max(0, Math.Min(bmpDisplayed.Width, p.X)),
        Math.Max(0, Math.Min(bmpDisplayed.Height, p.Y)));
    }

    /// <summary>
    /// Scales a pen width with image height and never goes below 1 px. For example, a height of
    /// 1000 with a ratio of 200 gives 5.
    /// </summary>
    private float ToActualPenWidth(Size imageSize, float ratio)
    {
      return Math.Max(1, (float)imageSize.Height / ratio);
    }

    /// <summary>
    /// Draws into a new 24bpp bitmap at the source's pixel size, which gives an independent copy in
    /// a fixed format whatever the source format was.
    /// </summary>
    private Bitmap MakeCopyOf(Image img)
    {
      var ret = new Bitmap(img.Width, img.Height, PixelFormat.Format24bppRgb);
      using (var g = Graphics.FromImage(ret))
      {
        g.DrawImageUnscaledAndClipped(img, new Rectangle(Point.Empty, img.Size));
      }
      return ret;
    }

    private PinnedBitmap MakePinnedCopyOf(Image img)
    {
      var ret = new PinnedBitmap(img.Width, img.Height, PixelFormat.Format24bppRgb);
      using (var g = Graphics.FromImage(ret.Image))
      {
        g.DrawImageUnscaledAndClipped(img, new Rectangle(Point.Empty, img.Size));
      }
      return ret;
    }

    /// <summary>
    /// Makes a deep copy of the given image. This is essentially <code>MakePinnedCopyOf(bmp.Image)</code>
    /// but with a faster copy path.
    /// </summary>
    /// <param name="img">the <code>PinnedBitmap</code> instance to copy</param>
    /// <returns>a new deep copy of <code>img</code></returns>
    private PinnedBitmap MakePinnedCopyOf(PinnedBitmap img)
    {
      // Copies directly between pinned buffers instead of redrawing through Graphics; the copy is
      // still 24bpp like the image overload.
      var ret = new PinnedBitmap(img.Image.Width, img.Image.Height, PixelFormat.Format24bppRgb);
      PinnedBitmap.Copy(img, ret);
      return ret;
    }

    #endregion

    #region Pixel Functions

    /// <summary>
    /// The delegate type for RGB pixel processing.
    /// </summary>
    public delegate void RGBPixelProcessingDelegate(int iX, int iY, ref byte r, ref byte g, ref byte b);

    /// <summary>
    /// GDI+ stores 24bpp pixels as blue, green, red, and each row takes stride bytes, which can
    /// exceed width*3 because of padding. So red sits at offset +2. For example, x=2, y=1 and
    /// stride 12 give a base index of 18, with red at 20. The region is not checked against the
    /// bitmap bounds; only the array's own bounds stop out-of-range access.
    /// </summary>
    public static void Process24BppRgbBitmaps(PinnedBitmap bmp, int iX, int iY, int iWidth, int iHeight, RGBPixelProcessingDelegate pixelFunction)
    {
      if (PixelFormat.Format24bppRgb != bmp.Image.PixelFormat)
      {
        throw new ArgumentException();
      }
      int width = iX + iWidth;
      int height = iY + iHeight;
      int stride = bmp.Stride;
      byte[] bytes = bmp.Bytes;
      for (int y = iY; y < height; y++)
      {
        for (int x = iX; x < width; x++)
        {
          pixelFunction(x, y, ref bytes[(x * 3) + (y * stride) + 2], ref bytes[(x * 3) + (y * stride) + 1], ref bytes[(x * 3) + (y * stride) + 0]);
        }
      }
    }

    /// <summary>
    /// Reads one pixel with the same blue-green-red layout and stride indexing as the processing
    /// loop above.
    /// </summary>
    public static void GetPixelFrom24BppRgbBitmap(PinnedBitmap bmp, int iX, int iY, out byte r, out byte g, out byte b)
    {
      if (PixelFormat.Format24bppRgb != bmp.Image.PixelFormat)
      {
        throw new ArgumentException();
      }
      int stride = bmp.Stride;
      byte[] bytes = bmp.Bytes;
      r = bytes[(iX * 3) + (iY * stride) + 2];
      g = bytes[(iX * 3) + (iY * stride) + 1];
      b = bytes[(iX * 3) + (iY * stride) + 0];
    }

    private void PixelsToGrayscale(int iX, int iY, ref byte r, ref byte g, ref byte b)
    {
      // The weights sum to 1.0, so the result cannot exceed 255. For example, r=g=b=200 stays at
      // 200.
      r = Math.Min((byte)0xFF, (byte)(r * 0.3f + g * 0.59f + b * 0.11f));
      g = r;
      b = r;
    }

    private void PixelsToSepia(int iX, int iY, ref byte r, ref byte g, ref byte b)
    {
      // The originals are saved first because r and g are overwritten before the later channels
      // are computed from them.
      float R = r;
      float G = g;
      float B = b;

      // These weights sum to more than 1, so clamping before the byte cast is required. For white,
      // 255 times 1.351 is about 344, which clamps to 255.
      r = (byte)Math.Min(255, (int)((R * .393f) + (G * .769f) + (B * .189f)));
      g = (byte)Math.Min(255, (int)((R * .349f) + (G * .686f) + (B * .168f)));
      b = (byte)Math.Min(255, (int)((R * .272f) + (G * .534f) + (B * .131f)));
    }

    #endregion

    #region Local events

    public event DrawnCrownAreaChangedEventHandler? DrawnCrownAreaChanged;

    #endregion

    /// <summary>
    /// Returns the first match in collection order, or null when nothing matches or no algorithms
    /// are loaded.
    /// </summary>
    private TAlgorithm? GetFirstOfType<TAlgorithm>()
        where TAlgorithm : class, IPictureBoxAlgorithm
    {
      if (null != algorithms)
      {
        foreach (var alg in algorithms)
        {
          if (alg is TAlgorithm a)
          {
            return a;
          }
        }
      }
      return null;
    }

    internal void SetImageContainerGroupBoxEnabled(bool value)
    {
      gBoxImageContainer.Enabled = value;
    }

    /// <summary>
    /// Sets all Drawn Crown Area buttons to the value of bEnabled.
    /// </summary>
    internal void SetAllAlgorithmButtonsEnabled(bool bEnabled)
    {
      // Image container group boxes.
      SetImageContainerGroupBoxEnabled(bEnabled);

      // Drawn Crown Area panel buttons
      DrawCrownArea_LeftSide_Button.Enabled = bEnabled;
      DrawRefLength_LeftSide_Button.Enabled = bEnabled;
      DrawTiltAngle_LeftSide_Button.Enabled = bEnabled;

      // Layout is suspended while the right-side buttons change, and the finally block resumes it
      // even if CanInsertDeleteCrownPoints throws.
      DrawControls_RightSide_TableLayoutPanel.SuspendLayout();

      try
      {
        DrawCrownArea_RightSide_Button.Enabled = bEnabled;
        // Insert and delete also depend on whether the crown currently allows point edits, not
        // just on bEnabled.
        InsertCrownPoint__RightSide_Button.Enabled =
          bEnabled && CanInsertDeleteCrownPoints();
        DeleteCrownPoint__RightSide_Button.Enabled =
          bEnabled && CanInsertDeleteCrownPoints();
        DrawRefLength_RightSide_Button.Enabled = bEnabled;
        DrawTiltAngle_RightSide_Button.Enabled = bEnabled;
        ClearDrawnLines__RightSide_Button.Enabled = bEnabled;
      }
      finally
      {
        DrawControls_RightSide_TableLayoutPanel.ResumeLayout();
      }
    }

    /// <summary>
    /// Raised by StopCurrentAlgorithm whenever stopping does not report failure, including after a
    /// caught exception.
    /// </summary>
    internal event EventHandler? StateChanged;

    /// <summary>
    /// Sizes every algorithm to the new image. When a reference length already yields a non-zero
    /// pixel length, the crown algorithm is asked for its area; the out value is discarded here.
    /// </summary>
    private void InitializeAlgorithms()
    {
      foreach (var alg in algorithms)
      {
        InitializeAlgorithm(alg);
      }

      var lopix = LengthOfAPixelInSI;
      if (0 != lopix)
      {
        var tca = GetFirstOfType<TreeCrownAlgorithm>();
        if (null != tca)
        {
          tca.TryGetCurveAreaInSI(lopix, out _);
        }
      }
    }

    /// <summary>
    /// Pen widths scale with image height so strokes keep the same thickness relative to the
    /// picture at any resolution. Only crown and reference-length algorithms get a text outline
    /// (3.5 times the base width) and a font size.
    /// </summary>
    private void InitializeAlgorithm(IPictureBoxAlgorithm algorithm)
    {
      algorithm.ImageSize = bmpOriginal.Image.Size;
      algorithm.LinePenWidth = ToActualPenWidth(algorithm.ImageSize, fLineRatio);
      algorithm.PointPenWidth = ToActualPenWidth(algorithm.ImageSize, fPointRatio);
      var textOutlineWidth = ToActualPenWidth(algorithm.ImageSize, fTextOutlineRatio);
      if (algorithm is TreeCrownAlgorithm a)
      {
        a.TextOutlinePenWidth = textOutlineWidth * 3.5f;
        a.FontSize = fFontSizeToOutlineRatio * textOutlineWidth;
      }
      if (algorithm is RefLengthAlgorithm l)
      {
        l.TextOutlinePenWidth = textOutlineWidth * 3.5f;
        l.FontSize = fFontSizeToOutlineRatio * textOutlineWidth;
      }
    }

    /// <summary>
    /// Does nothing when no algorithm is running. If Stop reports failure, the method returns
    /// early, the algorithm stays current and no StateChanged is raised. On success it clears the
    /// algorithm, restores the cursor, repaints and runs the one-shot close action. If anything
    /// throws, it logs the error and raises PictureBoxAlgorithmError, and the finally block still
    /// raises StateChanged and re-enables export.
    /// </summary>
    internal void StopCurrentAlgorithm(bool stoppedByOkButton = false)
    {
      var stateChanged = true;
      if (null != currAlgorithm)
      {
        try
        {
          currAlgorithm.Stop(stoppedByOkButton, out var success);
          if (!success)
          {
            stateChanged = false;
            return;
          }
          currAlgorithm = null;
          pictureBox.Cursor = Cursors.Default;
          PaintPicture();

          if (null != algCloseAction)
          {
            algCloseAction();
            algCloseAction = null;
          }
        }
        catch (Exception ex)
        {
          FLog.Warn("Failed to stop picturebox algorithm!", ex);
          PictureBoxAlgorithmError?.Invoke(this, EventArgs.Empty);
        }
        finally
        {
          if (stateChanged)
          {
            StateChanged?.Invoke(this, EventArgs.Empty);
            ExportDrawnImage_Button.Enabled = true;
          }
        }
      }
    }

    /// <summary>
    /// Export stays disabled while an algorithm runs and is re-enabled by StopCurrentAlgorithm.
    /// </summary>
    private void StartCurrentAlgorithm(IPictureBoxAlgorithm algorithm)
    {
      currAlgorithm = algorithm;
      InitializeAlgorithm(currAlgorithm);
      currAlgorithm.Start();
      PaintPicture();
      ExportDrawnImage_Button.Enabled = false;
    }

    /// <summary>
    /// Raised only from the exception path in StopCurrentAlgorithm.
    /// </summary>
    public event EventHandler? PictureBoxAlgorithmError;

    /// <summary>
    /// Returns 0 when no reference-length algorithm exists; InitializeAlgorithms treats 0 as "scale
    /// unknown" and skips the area step.
    /// </summary>
    private double LengthOfAPixelInSI
    {
      get
      {
        var rla = GetFirstOfType<RefLengthAlgorithm>();
        if (null == rla)
        {
          return 0;
        }
        else
        {
          return rla.LengthOfOnePixelInSI;
        }
      }
    }
  }
}
