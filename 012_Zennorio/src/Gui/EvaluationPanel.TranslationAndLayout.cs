/*
 * Registers translated texts, tracks activation, reacts to unit-system changes, shows the global
 * safety factor, and lays out the tree controls, image editor and layer map by hand. Translation
 * entries for the panel's labels, column headers and context help are added once, on first
 * activation, while the left-side table is suspended and hidden. Suspend and resume calls are
 * counted, so nested pairs touch layout only at the outermost level, and every suspend here is
 * paired with a resume in a finally block. Size, splitter and tab events chain together: the
 * editor group is sized first, the editor controls panel is placed beside it, and the confirm
 * button is then laid over that panel.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Zennorio.ArborSonic3D.Utils;
using Zennorio.F3DModel.Evaluation;
using Zennorio.Model;
using Zennorio.Model.Units;
using Zennorio.OldCommon.Translation;
using Zennorio.Utils;
using Zennorio.View.Gui;
using ListViewColumnHeaderEntry = Zennorio.OldCommon.Translation.ListViewColumnHeaderEntry;
using WindModel = Zennorio.F3DModel.Evaluation.WindModel;

namespace Zennorio.Gui
{
	public partial class EvaluationPanel : UserControl, IActivateable, ITranslatable
	{
		#region Perform translations

		/// <summary>
		/// Runs only while hasMissingTranslationEntries is set. The flag is cleared before any
		/// entry is added, so every later call, including the one from Activate, returns at once.
		/// </summary>
		private void AddMissingTranslationEntriesIfRequired()
		{
			if (!this.hasMissingTranslationEntries)
			{
				return;
			}

			this.hasMissingTranslationEntries = false;

			// Suspends layout of the left-side table so the many additions below do not each cause
			// a layout pass. The resume sits in finally so the suspend counter stays balanced even
			// if an entry throws.
			this.SuspendAndHideTreeControls();
			try
			{
				this.entries.Add(new ControlEntry(this.WindGroup_Label));
				this.entries.Add(new ControlEntry(this.WindModel_Label));
				this.entries.Add(new ControlEntry(this.TerrainCategory_Label));
				this.entries.Add(new ControlEntry(this.UniformWindVelocity_Label));
				this.entries.Add(new ControlEntry(this.EN1991BaseWindVelocity_Label));
				this.entries.Add(new ControlEntry(this.DryAirTemperature_Label));
				this.entries.Add(new ControlEntry(this.CrownGroup_Label));
				this.entries.Add(new ControlEntry(this.CrownModel_Label));
				// Each manual label and its display twin are registered with the same string, so
				// both labels of a pair are translated from one entry.
				this.entries.Add(new ControlEntry(this.ManualCrownArea_Label, "Area_Label"));
				this.entries.Add(new ControlEntry(this.CrownAreaDisplay_Label, "Area_Label"));
				this.entries.Add(new ControlEntry(this.ManualCrownTopHeight_Label, "TopHeight_Label"));
				this.entries.Add(new ControlEntry(this.CrownTopHeightDisplay_Label, "TopHeight_Label"));
				this.entries.Add(new ControlEntry(this.ManualCrownCenterHeight_Label, "CenterHeight_Label"));
				this.entries.Add(new ControlEntry(this.CrownCenterHeightDisplay_Label, "CenterHeight_Label"));
				this.entries.Add(new ControlEntry(this.ManualCrownBottomHeight_Label, "BottomHeight_Label"));
				this.entries.Add(new ControlEntry(this.CrownBottomHeightDisplay_Label, "BottomHeight_Label"));
				this.entries.Add(new ControlEntry(this.TrunkGroup_Label));
				this.entries.Add(new ControlEntry(this.DrawTiltAngle_CheckBox));
				this.entries.Add(new ControlEntry(this.ManualTiltAngle_Label, "TiltAngle_Label"));
				this.entries.Add(new ControlEntry(this.TiltAngleDisplay_Label, "TiltAngle_Label"));
				this.entries.Add(new ControlEntry(this.TiltDirection_Label));
				this.entries.Add(new ControlEntry(this.TreeGroup_Label));
				this.entries.Add(new ControlEntry(this.CalculatedTreeCenterHeight_Label, "TreeCenterHeight_Label"));
				this.entries.Add(new ControlEntry(this.CrownF_Label));
				this.entries.Add(new ControlEntry(this.DragFactor_Label));
				this.entries.Add(new ControlEntry(this.WeightAboveLayer_Label));
				this.entries.Add(new ControlEntry(this.LayerSafetyFactor_Label, "SafetyFactor_Header"));
				this.entries.Add(new ControlEntry(this.RiskRating_Label, "RiskRating_Header"));
				this.entries.Add(new ControlEntry(this.DecayedAreaRatio_Label));
				this.entries.Add(new ControlEntry(this.M_Label));
				this.entries.Add(new ControlEntry(this.MaxStress_Label));
				this.entries.Add(new ControlEntry(this.LayersGroup_Label));
				this.entries.Add(new ControlEntry(this.LayerDetailsGroup_Label));

				// Column headers get their own entry type because a WinForms ColumnHeader is a
				// component, not a Control.
				this.entries.Add(new ListViewColumnHeaderEntry(this.StaticalLayerName_Header, "LayerName_Header"));
				this.entries.Add(new ListViewColumnHeaderEntry(this.StaticalHeight_Header, "Height_Header"));
				// The decayed-area column reuses the string of the decayed area ratio label rather
				// than a header of its own.
				this.entries.Add(new ListViewColumnHeaderEntry(this.StaticalDecayedArea_Header, "DecayedAreaRatio_Label"));
				this.entries.Add(new ListViewColumnHeaderEntry(this.StaticalSafetyFactor_Header, "SafetyFactor_Header"));
				this.entries.Add(new ListViewColumnHeaderEntry(this.StaticalRiskRating_Header, "RiskRating_Header"));

				this.entries.Add(new ControlEntry(this.tabPageImgEditor, "ImageEditor_TabPage"));
				this.entries.Add(new ControlEntry(this.tabPageLayerMap, "LayerMap_TabPage"));
				this.entries.Add(new ControlEntry(this.gBoxImageContainer, "ImageContainer_GroupBox"));
				this.entries.Add(new ControlEntry(this.gBoxEditor, "ImageEditor_GroupBox"));

				// Each context help control builds its own translation entries, always called here
				// with a null argument.
				this.entries.Add(this.ContextHelp_WindModel.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_TerrainCategory.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_UniformWindVelocity.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_EN1991BaseWindVelocity.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_DryAirTemperature.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_CrownModel.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_ManualCrownArea.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_CrownAreaDisplay.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_ManualCrownTopHeight.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_CrownTopHeightDisplay.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_ManualCrownBottomHeight.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_CrownBottomHeightDisplay.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_ManualTiltAngle.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_TiltAngleDisplay.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_DrawTiltAngle_CheckBox.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_TiltDirection.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_WindLoad.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_DragFactor.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_YieldStrength.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_MaxStress.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_Moment.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_SafetyFactor.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_RiskRating.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_DecayedArea.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_TreeWeightAboveLayer.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_AvgTPerR.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_DrawCrownArea.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_DrawRefLength.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_DrawTiltAngle.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_ExportDrawnImage.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_EditorRotateCCW.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_EditorRotateCW.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_EditorZoom.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_EditorVisibility.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_EditorColorTones.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_InsertCrownPoint.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_DeleteCrownPoint.GetTranslationEntries(null));
				this.entries.Add(this.ContextHelp_ClearDrawnLines.GetTranslationEntries(null));

				this.entries.Add(new ControlEntry(this.SafetyFactorRemark_Label));

				// The yield strength label is not registered as an entry but set directly with a
				// trailing colon, which is why LanguageChanged sets it again.
				this.YieldStrength_Label.Text = this.translator.GetCatalog("EvaluationPanel").GetTextWithFallback("YieldStrength_Label", this.translator.Language) + ":";
			}
			finally
			{
				this.ResumeAndShowTreeControls();
			}
		}

		/// <summary>
		/// After teardown, translator and evalTranslations are null, so LanguageChanged,
		/// UpdateGlobalSafetyFactorText, LoadWindModelItems and the image-captured getters must not
		/// run again on this panel.
		/// </summary>
		public void TeardownTranslation()
		{
			if (this.entries != null)
			{
				this.entries.Clear();
				this.entries = null;
			}

			if (this.snapshotFormEntries != null)
			{
				this.snapshotFormEntries.Clear();
				this.snapshotFormEntries = null;
			}

			if (this.translator != null)
			{
				// Unsubscribing before dropping the reference stops the translator from calling
				// back into this panel.
				this.translator.LanguageChanged -= this.LanguageChanged;

				this.translator = null;
			}

			this.evalTranslations = null;
		}

		private void LanguageChanged(object sender, EventArgs e)
		{
			// The combo box items are translated strings, so they are rebuilt whenever the
			// language changes. The choices are kept, and the rebuild is not reported as a change.
			this.IsLoadingInitialWindModel = true;
			// Each loader keeps the current selection by index, so choices survive the rebuild as
			// long as the item order stays the same.
			this.LoadWindModelItems();
			this.LoadTerrainCategoryItems();
			this.LoadCrownModelItems();
			this.LoadTiltDirectionItems();
			// The flag is cleared only after all four lists are rebuilt, so none of the rebuilds
			// is reported as a user change.
			this.IsLoadingInitialWindModel = false;

			// The safety factor text comes from evalTranslations rather than a registered entry,
			// so it has to be rebuilt here.
			this.UpdateGlobalSafetyFactorText();

			// The confirm button text comes from the Common catalog and is not a registered entry,
			// so it is set on every language change.
			this.ConfirmDrawnChanges_Button.Text = this.translator.GetCatalog("Common").GetTextWithFallback("OK", this.translator.Language);

			this.YieldStrength_Label.Text = this.translator.GetCatalog("EvaluationPanel").GetTextWithFallback("YieldStrength_Label", this.translator.Language) + ":";
		}

		/// <summary>
		/// Unlike the other lookups, this one and the next use GetText without a language fallback,
		/// and both need a live translator.
		/// </summary>
		internal string GetImageCapturedTitle()
		{
			return translator.GetCatalog("ImageContainer").GetText("ImageCaptured_Title");
		}

		internal string GetImageCapturedMessage()
		{
			return translator.GetCatalog("ImageContainer").GetText("ImageCaptured_Message");
		}
		#endregion

		#region IActivateable
		/// <summary>
		/// The setter hands off to Activate or Deactivate, and both ignore a call that would not
		/// change the state, so setting the same value twice raises IsActiveChanged only once.
		/// </summary>
		public bool IsActive
		{
			get { return this.is_active; }
			set
			{
				if (value)
				{
					this.Activate();
				}
				else
				{
					this.Deactivate();
				}
			}
		}

		public event EventHandler IsActiveChanged;

		/// <summary>
		/// Both activation and deactivation pass through here, so every change of state stops the
		/// current algorithm before listeners hear of it.
		/// </summary>
		private void OnActivationChanged()
		{
			this.StopCurrentAlgorithm(false);

			if (this.IsActiveChanged != null)
			{
				IsActiveChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// is_active is set before the work below, so a nested call during it returns at once.
		/// </summary>
		public void Activate()
		{
			if (this.is_active)
			{
				return;
			}

			this.is_active = true;

			this.SuspendAndHideTreeControls();
			try
			{
				// Each deferred visibility update runs at most once per request; its flag is
				// cleared before the update runs.
				if (this.updateWindModelControlVisibilityOnBeingShown)
				{
					this.updateWindModelControlVisibilityOnBeingShown = false;
					this.UpdateWindModel_VisibleControls();
				}

				if (this.updateCrownModelControlVisibilityOnBeingShown)
				{
					this.updateCrownModelControlVisibilityOnBeingShown = false;
					this.UpdateCrownModel_VisibleControls();
				}

				// Called inside this suspend, so the suspend in
				// AddMissingTranslationEntriesIfRequired only raises the nested count and layout
				// resumes once, below.
				this.AddMissingTranslationEntriesIfRequired();
			}
			finally
			{
				this.ResumeAndShowTreeControls();
			}

			// Raised after the tree controls are resumed and shown, so handlers see the final
			// layout.
			this.OnActivationChanged();
		}

		public void Deactivate()
		{
			if (!is_active)
			{
				return;
			}

			// Runs while the panel is still marked active, so an invalid manual crown value is put
			// back to its last valid value before the panel is left.
			this.RestoreLastValidValueForManualCrownUnitNumerics_IfInvalid();

			this.is_active = false;
			this.OnActivationChanged();
		}
		#endregion

		#region IMeasureable

		/// <summary>
		/// The service is stored and subscribed before the per-group setup calls run. Each call
		/// subscribes once more, so UnloadMeasurements is the matching step.
		/// </summary>
		internal void SetupMeasurement(IUnitsService unitsService)
		{
			this.unitsService = unitsService;

			this.unitsService.MeasurementSystemChanged += this.OnMeasurementSystemChanged;

			SetupWindUnits();
			SetupCrownUnits();
			SetupTrunkUnits();
			SetupTreeUnits();
			SetupLayerDetails();
		}

		private void UnloadMeasurements()
		{
			if (this.unitsService != null)
			{
				this.unitsService.MeasurementSystemChanged -= this.OnMeasurementSystemChanged;
				this.unitsService = null;
			}
		}

		/// <summary>
		/// Only a loaded picture is repainted; with no image, a unit change needs no redraw here.
		/// </summary>
		private void OnMeasurementSystemChanged(object sender, EventArgs e)
		{
			if (this.pictureBox.Image != null)
			{
				PaintPicture();
			}
		}
		#endregion

		#region GlobalSafetyFactor

		/// <summary>
		/// Every assignment refreshes the label text and status, even if the value is unchanged.
		/// </summary>
		internal double GlobalSafetyFactor
		{
			get { return this.dCurrentGlobalSafetyFactor; }
			set
			{
				this.dCurrentGlobalSafetyFactor = value;
				this.UpdateGlobalSafetyFactorText();
			}
		}

		/// <summary>
		/// The text is written before the range check, so even an invalid value is shown. Statuses:
		/// NaN, infinity or negative gives Disabled, under 50 gives Error, under 100 WarningError,
		/// under 150 Warning, otherwise OK. For example 49.9 gives Error, 100 gives Warning and 150
		/// gives OK. Only the Disabled case shows the insufficient-data labels, and every other
		/// case shows all layer labels.
		/// </summary>
		private void UpdateGlobalSafetyFactorText()
		{
			this.SafetyFactor_Label.Text =
				this.evalTranslations.ToGlobalSafetyFactor_WithoutRiskRating(this.dCurrentGlobalSafetyFactor) +
				System.Environment.NewLine +
				this.evalTranslations.ToRiskRating(this.dCurrentGlobalSafetyFactor);

			if (double.IsNaN(this.dCurrentGlobalSafetyFactor) ||
				double.IsInfinity(this.dCurrentGlobalSafetyFactor) ||
				this.dCurrentGlobalSafetyFactor < 0)
			{
				this.SafetyFactor_Label.Status = StatusLabel.StatusOption.Disabled;

				this.LayerDetails_ShowInsufficientDataLabels();

				return;
			}

			if (this.dCurrentGlobalSafetyFactor < 50)
			{
				this.SafetyFactor_Label.Status = StatusLabel.StatusOption.Error;
			}
			else if (this.dCurrentGlobalSafetyFactor < 100)
			{
				this.SafetyFactor_Label.Status = StatusLabel.StatusOption.WarningError;
			}
			else if (this.dCurrentGlobalSafetyFactor < 150)
			{
				this.SafetyFactor_Label.Status = StatusLabel.StatusOption.Warning;
			}
			else
			{
				this.SafetyFactor_Label.Status = StatusLabel.StatusOption.OK;
			}

			this.LayerDetails_ShowAllLabels();
		}
		#endregion

		#region UnitConversionHelpers

		/// <summary>
		/// A null value passes through unchanged, so an empty field stays empty. The struct
		/// constraint lets the interface method be called on the unit without boxing it.
		/// </summary>
		internal static double? ConvertToUnit<TUnit>(TUnit unit, MeasurementSystem system, double? dSI) where TUnit : struct, IUnitMagnitudeGroup
		{
			if (dSI != null)
			{
				return unit.ConvertToUnit(system, (double)dSI);
			}

			return null;
		}

		internal static double? ConvertToSI<TUnit>(TUnit unit, MeasurementSystem system, double? dUnit) where TUnit : struct, IUnitMagnitudeGroup
		{
			if (dUnit != null)
			{
				return unit.ConvertToSI(system, (double)dUnit);
			}

			return null;
		}
		#endregion

		#region LayerMapHandling

		public bool ExportLayerMapImageEnabled
		{
			get { return this.ExportLayerMapImage_Button.Enabled; }
			set { this.ExportLayerMapImage_Button.Enabled = value; }
		}

		/// <summary>
		/// Handlers are attached straight to the button's Click event, so the sender they receive
		/// is the button, not this panel.
		/// </summary>
		public event EventHandler TakeLayerMapSnapshot
		{
			add { this.ExportLayerMapImage_Button.Click += value; }
			remove { this.ExportLayerMapImage_Button.Click -= value; }
		}

		public StageTimerRenderPanel StageRenderer
		{
			get { return this.LayerMap_Renderer; }
		}
		#endregion

		#region SplitContainerHandling

		/// <summary>
		/// Darkens the splitter while the mouse is over it; MouseLeave restores the normal control
		/// colour.
		/// </summary>
		private void Splitter_MouseEnter(object sender, EventArgs e)
		{
			((SplitContainer)sender).BackColor = SystemColors.ControlDark;
		}

		private void Splitter_MouseLeave(object sender, EventArgs e)
		{
			((SplitContainer)sender).BackColor = SystemColors.Control;
		}

		/// <summary>
		/// Moves focus off the splitter bar after a drag by giving it to the first panel.
		/// </summary>
		private void Splitter_MouseUp(object sender, MouseEventArgs e)
		{
			((SplitContainer)sender).Panel1.Focus();
		}

		private void Splitter_SplitterMoved(object sender, SplitterEventArgs e)
		{
			UpdateSplitterPanel2Layout();
		}

		private void Splitter_SizeChanged(object sender, EventArgs e)
		{
			UpdateSplitterPanel2Layout();
		}

		/// <summary>
		/// Places the editor controls panel just to the right of the editor group, with both
		/// margins between them. For example, editor left 3, width 400, right margin 3 and panel
		/// left margin 3 give a left of 409.
		/// </summary>
		private void UpdateSplitterPanel2Layout()
		{
			this.panelEditorControls.Left = this.gBoxEditor.Left + this.gBoxEditor.Width + this.gBoxEditor.Margin.Right + this.panelEditorControls.Margin.Left;

			this.UpdateConfirmDrawnChangesButtonLayout();
		}

		/// <summary>
		/// The button copies the panel's left, top and width, so it covers the top of the panel at
		/// full width.
		/// </summary>
		private void UpdateConfirmDrawnChangesButtonLayout()
		{
			this.ConfirmDrawnChanges_Button.Left = this.panelEditorControls.Left;
			this.ConfirmDrawnChanges_Button.Top = this.panelEditorControls.Top;
			this.ConfirmDrawnChanges_Button.Width = this.panelEditorControls.Width;
		}
		#endregion

		#region Form layout

		/// <summary>
		/// Keeps the left-side table as wide as the scrolling panel's client area.
		/// </summary>
		private void panelTreeControls_Resize(object sender, EventArgs e)
		{
			this.LeftSideControls_TableLayoutPanel.Width = this.panelTreeControls.ClientSize.Width;
		}

		/// <summary>
		/// Skipped before the handle exists or after disposal, when sizes are not meaningful. The
		/// editor takes the container width minus the controls panel and its horizontal margin, so
		/// a 600 wide container with a 150 wide panel and 6 of margin gives 444. Its height is what
		/// the tab control leaves below the image container after both groups' vertical margins and
		/// a fixed 24.
		/// </summary>
		private void gBoxImageContainer_SizeChanged(object sender, EventArgs e)
		{
			if (this.IsHandleCreated && !this.IsDisposed)
			{
				this.gBoxEditor.Width = this.gBoxImageContainer.Width - this.panelEditorControls.Width - this.panelEditorControls.Margin.Horizontal;

				this.gBoxEditor.Height = this.tabControl.ClientSize.Height - this.gBoxImageContainer.Height - this.gBoxImageContainer.Margin.Vertical - this.gBoxEditor.Margin.Vertical - 24;

				this.UpdateEditorControlsPanelHeight();
			}
		}

		private void gBoxEditor_SizeChanged(object sender, EventArgs e)
		{
			if (this.IsHandleCreated && !this.IsDisposed)
			{
				this.UpdateEditorControlsPanelHeight();
			}
		}

		/// <summary>
		/// The panel starts 5 below the editor group's top and its bottom lies 5 past the tab
		/// page's client height. For example, with an editor top of 100 and a client height of 500,
		/// the top is 105 and the height 400.
		/// </summary>
		private void UpdateEditorControlsPanelHeight()
		{
			this.panelEditorControls.Top = this.gBoxEditor.Top + 5;
			this.panelEditorControls.Height = this.tabPageImgEditor.ClientSize.Height - this.panelEditorControls.Top + 5;

			this.UpdateConfirmDrawnChangesButtonLayout();
		}

		/// <summary>
		/// The renderer keeps its left and top offsets on the opposite sides as well, so on an 800
		/// by 600 page with offsets of 10 it becomes 780 by 580. The export button sits at the top
		/// right, measured against the renderer's client width.
		/// </summary>
		private void tabPageLayerMap_SizeChanged(object sender, EventArgs e)
		{
			Size size = this.tabPageLayerMap.ClientSize;

			this.LayerMap_Renderer.Width = size.Width - ((2 * this.LayerMap_Renderer.Left));
			this.LayerMap_Renderer.Height = size.Height - ((2 * this.LayerMap_Renderer.Top));

			this.ExportLayerMapImage_Button.Top = this.ExportLayerMapImage_Button.Margin.Top;
			this.ExportLayerMapImage_Button.Left = this.LayerMap_Renderer.ClientSize.Width - this.ExportLayerMapImage_Button.Width - this.ExportLayerMapImage_Button.Margin.Right;
		}

		/// <summary>
		/// Draws tab headers by hand. The selected tab uses a new bold font at 1.15 times the
		/// control's size, and the text starts 6 past the left edge, centred vertically. For
		/// example, a 24 high tab with 16 high text gets its text 4 below the top.
		/// </summary>
		private void tabControl1_DrawItem(object sender, DrawItemEventArgs e)
		{
			System.Windows.Forms.TabControl tabControl = (System.Windows.Forms.TabControl)sender;

			Font tabHeaderFont = (tabControl.SelectedIndex == e.Index) ? new Font(tabControl.Font.FontFamily, tabControl.Font.SizeInPoints * 1.15F, FontStyle.Bold) : tabControl.Font;

			Graphics graphics = e.Graphics;
			System.Windows.Forms.TabPage tabPage = tabControl.TabPages[e.Index];

			string tabPageText = tabPage.Text;

			SizeF textSize = graphics.MeasureString(tabPageText, tabHeaderFont);

			int textLeft = e.Bounds.Left + 6;
			int textTop = (int)(e.Bounds.Top + ((e.Bounds.Height - textSize.Height) / 2f));

			using (SolidBrush backBrush = new SolidBrush(tabPage.BackColor))
			{
				graphics.FillRectangle(backBrush, e.Bounds);
			}

			graphics.DrawString(tabPageText, tabHeaderFont, Brushes.Black, textLeft, textTop);

			// Only the bold font was created here. The other case uses the tab control's own font,
			// which must not be disposed.
			if (tabControl.SelectedIndex == e.Index)
			{
				tabHeaderFont.Dispose();
			}
		}

		private void tabControl_SelectedIndexChanged(object sender, EventArgs e)
		{
			// On entering the layer map tab, the first layer is selected if nothing is selected,
			// then the list takes focus. An empty list is left without a selection.
			if (this.tabPageLayerMap == this.tabControl.SelectedTab)
			{
				if (this.StaticalLayerList.SelectedIndices.Count == 0)
				{
					for (int i = 0; i < this.StaticalLayerList.Items.Count; i++)
					{
						this.StaticalLayerList.Items[i].Selected = (i == 0);
					}
				}

				this.StaticalLayerList.Select();
			}

			// The splitter layout is refreshed on every tab change, whichever tab is shown.
			this.UpdateSplitterPanel2Layout();
		}

		private void EvaluationPanel_Load(object sender, EventArgs e)
		{
			// Runs the tab change handler once so the initial tab gets the same selection, focus
			// and layout handling as a later switch.
			this.tabControl_SelectedIndexChanged(this.tabControl, EventArgs.Empty);

			this.SetupImageContainerEditor(this.imgContainerEditorToLoad);
			// The pending editor reference is dropped once it has been handed over.
			this.imgContainerEditorToLoad = null;

			this.SetManualCrownHeightValidation();
		}

		/// <summary>
		/// Kept as an int so it can go through Interlocked. CompareExchange with 0 and 0 reads the
		/// value atomically without changing it, and any nonzero value means true.
		/// </summary>
		internal bool IsBeforeFirstShow
		{
			get { return (Interlocked.CompareExchange(ref this._isBeforeFirstShown, 0, 0) != 0); }
			set { Interlocked.Exchange(ref this._isBeforeFirstShown, value ? 1 : 0); }
		}

		/// <summary>
		/// Only the outermost suspend acts: it suspends the table, resets the deferred layout
		/// request and, before the first show, detaches the table from its panel entirely.
		/// </summary>
		internal void SuspendAndHideTreeControls()
		{
			int nestedCount = Interlocked.Increment(ref this.suspendLayoutCount);
			if (nestedCount == 1)
			{
				this.LeftSideControls_TableLayoutPanel.SuspendLayout();

				this.performLayoutOnResume = false;

				if (this.IsBeforeFirstShow)
				{
					this.panelTreeControls.Controls.Remove(this.LeftSideControls_TableLayoutPanel);
				}
			}
		}

		/// <summary>
		/// A layout request is honoured only after the first show, and it stays set across nested
		/// resumes until the outermost one. For example, suspend, suspend, resume(true), resume()
		/// ends in ResumeLayout(true). The outermost resume also re-attaches the table if it was
		/// detached.
		/// </summary>
		internal void ResumeAndShowTreeControls(bool performLayout = false)
		{
			if (performLayout && !this.IsBeforeFirstShow)
			{
				this.performLayoutOnResume = true;
			}

			int nestedCount = Interlocked.Decrement(ref this.suspendLayoutCount);
			if (nestedCount == 0)
			{
				this.LeftSideControls_TableLayoutPanel.ResumeLayout(this.performLayoutOnResume);

				if (this.LeftSideControls_TableLayoutPanel.Parent == null)
				{
					this.panelTreeControls.Controls.Add(this.LeftSideControls_TableLayoutPanel);
				}
			}
		}

		/// <summary>
		/// TabIndex is relative to each parent, so the local function numbers the given controls
		/// from startIndex plus one and restarts at 1 for each container's children, ordered left
		/// to right. For example, if WindModel_Label has TabIndex 3, the wind model combo box gets
		/// 4 and the terrain combo box 5.
		/// </summary>
		private void SetLeftSideTabOrder()
		{
			void SetTabOrder(System.Collections.Generic.IEnumerable<Control> controls, int startIndex)
			{
				int nextIndex = startIndex + 1;
				foreach (Control control in controls)
				{
					control.TabIndex = nextIndex;
					nextIndex++;

					if (control.Controls.Count > 0)
					{
						SetTabOrder(control.Controls.Cast<Control>().OrderBy(ctrl => ctrl.Left).ToArray(), 0);
					}
				}
			}

			// The order of this array is the tab order. Table layout panels in it are numbered as
			// a whole and then have their children numbered inside.
			Control[] controlsToTab =
			{
				this.WindModel_ComboBox,
				this.TerrainCategory_ComboBox,
				this.UniformWindVelocity_UnitNumeric.NumericUpDown,
				this.EN1991BaseWindVelocity_UnitNumeric.NumericUpDown,
				this.DryAirTemperature_UnitNumeric.NumericUpDown,
				this.smallLeftSideButtonsTableLayoutPanel,
				this.ManualCrownArea_UnitNumeric.NumericUpDown,
				this.ReadOnlyCrownArea_UnitNumeric.NumericUpDown,
				this.ManualCrownTopHeight_UnitNumeric.NumericUpDown,
				this.ReadOnlyCrownTopHeight_UnitNumeric.NumericUpDown,
				this.ManualCrownCenterHeight_UnitNumeric.NumericUpDown,
				this.ReadOnlyCrownCenterHeight_UnitNumeric.NumericUpDown,
				this.ManualCrownBottomHeight_UnitNumeric.NumericUpDown,
				this.ReadOnlyCrownBottomHeight_UnitNumeric.NumericUpDown,
				this.DrawTiltAngle_CheckBox,
				this.ManualTiltAngle_UnitNumeric.NumericUpDown,
				this.tiltAngleDisplayTableLayoutPanel,
				this.TiltDirection_ComboBox,
				this.CrownF_UnitNumeric.NumericUpDown,
				this.CalculatedTreeCenterHeight_UnitNumeric.NumericUpDown,
				this.DragFactor_UnitNumeric.NumericUpDown,
				this.YieldStrength_UnitNumeric.NumericUpDown,
				this.StaticalLayerList,
			};

			SetTabOrder(controlsToTab, this.WindModel_Label.TabIndex);
		}

		/// <summary>
		/// Both wind velocities allow one decimal, step 0.1 and a lower bound of 1.0 in SI. The
		/// temperature is limited to 173 through 374 in SI and starts at the lower bound. Only the
		/// base wind velocity numeric subscribes to value changes here.
		/// </summary>
		private void InitWindNumerics()
		{
			this.UniformWindVelocity_UnitNumeric.AddNextTo(this.UniformWindVelocity_Label, 1, 1);
			this.UniformWindVelocity_UnitNumeric.DecimalPlaces = 1;
			this.UniformWindVelocity_UnitNumeric.IncrementInSI = 0.1;
			this.UniformWindVelocity_UnitNumeric.MinimumInSI = 1.0;
			this.UniformWindVelocity_UnitNumeric.SetMargin(UnitNumericMargin, 6);
			this.UniformWindVelocity_UnitNumeric.SetMinimumSize(UnitNumericMinimumWidth, 0, 0);

			this.EN1991BaseWindVelocity_UnitNumeric.AddNextTo(this.EN1991BaseWindVelocity_Label, 1, 1);
			this.EN1991BaseWindVelocity_UnitNumeric.DecimalPlaces = 1;
			this.EN1991BaseWindVelocity_UnitNumeric.IncrementInSI = 0.1;
			this.EN1991BaseWindVelocity_UnitNumeric.MinimumInSI = 1.0;
			this.EN1991BaseWindVelocity_UnitNumeric.SetMargin(UnitNumericMargin, 6);
			this.EN1991BaseWindVelocity_UnitNumeric.SetMinimumSize(UnitNumericMinimumWidth, 0, 0);
			this.EN1991BaseWindVelocity_UnitNumeric.NullableValueChanged += EN1991BaseWindVelocity_UnitNumeric_NullableValueChanged;

			this.DryAirTemperature_UnitNumeric.AddNextTo(this.DryAirTemperature_Label, 1, 1);
			this.DryAirTemperature_UnitNumeric.IncrementInSI = 0.1;
			this.DryAirTemperature_UnitNumeric.MaximumInSI = 374;
			this.DryAirTemperature_UnitNumeric.MinimumInSI = 173;
			this.DryAirTemperature_UnitNumeric.ValueInSI = 173;
			this.DryAirTemperature_UnitNumeric.SetMargin(UnitNumericMargin, 6);
			this.DryAirTemperature_UnitNumeric.SetMinimumSize(UnitNumericMinimumWidth, 0, 0);
		}

		/// <summary>
		/// The selected index is read before the items are cleared, and BeginUpdate keeps the combo
		/// box from redrawing during the rebuild. The values array and the items are filled in the
		/// same enum order, so an index in one matches the other.
		/// </summary>
		private void LoadWindModelItems()
		{
			this.WindModel_ComboBox.SuspendLayout();
			this.WindModel_ComboBox.BeginUpdate();

			int selectedIndex = this.WindModel_ComboBox.SelectedIndex;
			this.WindModel_ComboBox.Items.Clear();

			WindModel[] windModels = (WindModel[])Enum.GetValues(typeof(WindModel));
			this.windModelValues = windModels;

			this.windModelNames = windModels.Select(v => evalTranslations.ToWindModel(v)).ToArray();
			this.WindModel_ComboBox.Items.AddRange(this.windModelNames);

			// The previous model is kept; the first model is chosen only when nothing was selected yet.
			this.WindModel_ComboBox.SelectedIndex = Math.Max(selectedIndex, 0);

			this.WindModel_ComboBox.EndUpdate();
			this.WindModel_ComboBox.ResumeLayout();
		}

		/// <summary>
		/// The getter indexes windModelValues by SelectedIndex, so it needs the items loaded and an
		/// item selected. In the setter, a value not in the array gives IndexOf -1, which leaves
		/// the combo box with no selection. The crown model list is reloaded after every set.
		/// </summary>
		internal WindModel SelectedWindModel
		{
			get { return this.windModelValues[this.WindModel_ComboBox.SelectedIndex]; }

			set
			{
				this.WindModel_ComboBox.SelectedIndex = Array.IndexOf(this.windModelValues, value);
				this.LoadCrownModelItems();
			}
		}

		/// <summary>
		/// Handlers gather in the windModelChangedHandlers delegate field instead of an event of
		/// the combo box.
		/// </summary>
		internal event EventHandler SelectedWindModelChanged
		{
			add { this.windModelChangedHandlers += value; }
			remove { this.windModelChangedHandlers -= value; }
		}

		/// <summary>
		/// Set while LanguageChanged rebuilds the combo box lists, so that rebuild is not treated
		/// as a change of wind model.
		/// </summary>
		internal bool IsLoadingInitialWindModel { get; set; }
		#endregion
	}
}
