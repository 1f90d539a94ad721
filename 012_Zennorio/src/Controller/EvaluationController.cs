/*
 * Binds a tree evaluation panel to the tree and crown content. It copies stored values into the
 * panel, writes panel edits back, and after each edit rebuilds the per-layer list and the lowest
 * safety factor. Each value has a Load method (content to panel) and usually a Save method (panel
 * to content), and each wraps its write in a busy counter so the change event it triggers on the
 * other side is ignored rather than echoed back. It also keeps one algorithm collection per image
 * in the shared image container, persists them by image index in the dynamic setting tree, and
 * draws the selected layer's area map and stress graph on a stage.
 */
using Zennorio.ArborSonic3D.Utils;
using Zennorio.ArborSonic3D.Utils.Collections;
using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.IO;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.ArborSonic3D.Utils.Notification;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Content;
using Zennorio.DataFlow;
using Zennorio.Evaluation;
using Zennorio.F3DModel.Evaluation;
using Zennorio.Gui;
using Zennorio.Model;
using Zennorio.Model.Math;
using Zennorio.Model.Units;
using Zennorio.OldCommon.Module;
using Zennorio.OldCommon.Translation;
using Zennorio.View;
using Mechanical.Core;
using IDisposableObject = Zennorio.ArborSonic3D.Utils.IDisposableObject;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Zennorio.Controller
{
	/// <summary>
	/// Implements IItemSelector so other views can read and set which layer row is selected.
	/// ItemSelectionChanged is raised only when the user changes the selection, not while
	/// selected_item_busy is raised by this class.
	/// </summary>
	public class EvaluationController : IDisposableObject, IItemSelector
	{
		private IRegistry registry;
		private IApplicationSettings settings;

		/// <summary>
		/// Requires a non-null registry and an undisposed tree content. SetupData must come before
		/// SetupGui, because the panel handlers and the calculator setup read crown_cnt and
		/// tree_cnt. SetupGui must come before SetupStage, because the stage is assigned to the
		/// panel's renderer. All Load calls need the panel to exist.
		/// </summary>
		public EvaluationController(IRegistry registry, TreeContent tree_content)
		{
			// test parameters
			Ensure.IsNotNull(registry, "registry");
			Ensure.IsNotDisposed(tree_content, "tree_content");

			// store tha guys
			this.registry = registry;
			translator = registry.GetPrefered<ITranslator>();
			settings = this.registry.GetOne<IApplicationSettings>();

			// setup our data access
			SetupData(tree_content);

			// setup the user interface
			SetupGui();

			// setup graphics
			SetupStage();

			// setup measurements
			SetupMeasurements(registry.GetPrefered<IUnitsService>());

			// load our measurements from the model
			LoadYieldStrength();
			// Each Load call copies one stored value into the panel. The busy counter it raises
			// stops the panel's change event from writing the same value straight back into the
			// content.
			LoadManualCrownArea();
			LoadManualCrownTopHeight();
			LoadManualCrownCenterOfGravityHeight();
			LoadCrownCenterOfGravityHeightDisplay();
			LoadCrownBottomHeightDisplay();
			LoadManualCrownBottomHeight();
			LoadCrownAreaDisplay();
			LoadCrownTopHeightDisplay();
			LoadDragFactor();
			LoadManualTiltAngle();
			LoadDrawnTiltAngle();
			LoadTiltDirection();

			// Disable the default wind model change event (Nested)
			gui.IsLoadingInitialWindModel = true;
			// While IsLoadingInitialWindModel is set, the SelectedCrownModelChanged handler in
			// SetupGui skips saving. A crown-model change the panel raises during this load is
			// therefore not written to the content.
			LoadWindModel2();
			// Restore the default wind model change event (Nested)
			gui.IsLoadingInitialWindModel = false;

			LoadTerrainCategory();
			LoadUniformWindVelocity();
			LoadEN1991BaseWindVelocity();
			LoadDryAirTemperature();
			LoadCrownModel();
			LoadCalculatedWindForce();
			LoadCalculatedWindHeight();
			LoadSafetyFactor();

			// apply our new preferences to the user interface
			UpdateLayerLists();
			// When the stored crown model is Drawn, the first image that already holds drawn
			// algorithms is selected, so the editor opens on it.
			if (gui.SelectedCrownModel == CrownModel.Drawn)
			{
				SelectFirstDrawnImage();
			}
		}

		#region IDisposableObject Derivation

		/// <summary>
		/// Set once by Dispose(bool). After that, further Dispose calls and the finalizer do
		/// nothing.
		/// </summary>
		private bool m_bIsDisposed;

		public bool IsDisposed { get { return m_bIsDisposed; } }

		public event DisposingEventHandler Disposing;
		/// <summary>
		/// Subscribers learn whether the call came from Dispose or from the finalizer. The event is
		/// cleared after raising, so it fires at most once.
		/// </summary>
		protected void RaiseDisposing(bool bIsDisposeCall)
		{
			if (Disposing != null)
			{
				Disposing(this, new DisposingEventArgs(bIsDisposeCall));
				Disposing = null;
			}
		}

		/// <summary>
		/// Reached only when Dispose was never called. On this path the editor and panel are not
		/// disposed, but the units service subscription is still released.
		/// </summary>
		~EvaluationController()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <remarks>
		/// Remember to call base.Dispose( bool ) on successful Dispose action.
		///
		/// This is for Dispose call and dispose cleanup including non-managed classes.
		/// Using statements for C# IDisposible classes must be presented.
		/// NOTE: If you dont see an IDisposible class in this classes data
		/// memebers that means we let base classes dispose of their data and
		/// we dont have a IDisposible object of our own in this context.
		/// </remarks>
		protected virtual void Dispose(bool bIsDisposing)
		{
			// The editor and panel are disposed only on the Dispose path. ReleaseMeasurements runs
			// on both paths, so the units service event no longer references this controller.
			if (!m_bIsDisposed)
			{
				RaiseDisposing(bIsDisposing);
				if (bIsDisposing)
				{
					if (image_container_editor != null)
					{
						if (!image_container_editor.IsDisposed)
							image_container_editor.Dispose();

						image_container_editor = null;
					}
					if (gui != null)
					{
						if (!gui.IsDisposed)
							gui.Dispose();

						gui = null;
					}
				}

				ReleaseMeasurements();

				m_bIsDisposed = true;
			}
		}

		#endregion IDisposableObject Derivation

		#region Content Data Access

		/// <summary>
		/// Stores the content objects and subscribes to their change events. Each guarded handler
		/// reloads the panel only when its busy counter is zero, that is, when the change did not
		/// come from one of this controller's own Save methods.
		/// </summary>
		private void SetupData(TreeContent tree_content)
		{
			// store our data access
			tree_cnt = tree_content;

			tree_cnt.YieldStrength.Changed += (s, e) => LoadYieldStrength();

			// Need to set this here for default values to load properly
			tree_dynamic_properties = GeneralContent.FindDynamicPropertiesContent(tree_content);

			// The crown content is the tree child named Crown. Every crown value below is read
			// from and written to it.
			crown_cnt = (CrownContent)tree_cnt.Find("Crown");

			crown_cnt.CalculatedWindForce.Changed += (s, e) => LoadCalculatedWindForce();
			crown_cnt.CalculatedWindHeight.Changed += (s, e) => LoadCalculatedWindHeight();
			crown_cnt.ManualCrownArea.Changed += (s, e) => { if (manual_crown_area_busy == 0) LoadManualCrownArea(); };
			crown_cnt.ManualCrownCenterOfGravityHeight.Changed += (s, e) => { if (cch_busy == 0) LoadManualCrownCenterOfGravityHeight(); };
			// The display counters guard only the load direction, since no Save method in this
			// class writes these shown values back.
			crown_cnt.CrownCenterOfGravityHeightInMeters.Changed += (s, e) => { if (crown_cog_height_display == 0) LoadCrownCenterOfGravityHeightDisplay(); };
			crown_cnt.ManualCrownBottomHeight.Changed += (s, e) => { if (cbh_busy == 0) LoadManualCrownBottomHeight(); };
			crown_cnt.TotalCrownAreaInSquareMetersChanged += (s, e) => { if (crown_area_display == 0) LoadCrownAreaDisplay(); };
			crown_cnt.TotalTreeHeightInMeters.Changed += (s, e) => { if (crown_top_height_display == 0) LoadCrownTopHeightDisplay(); };
			crown_cnt.DragFactor.Changed += (s, e) => LoadDragFactor();
			crown_cnt.WindModelToUse.Changed += (s, e) => { if (wind_model2_busy == 0) LoadWindModel2(); };
			crown_cnt.TerrainCategory.Changed += (s, e) => { if (terrain_category_busy == 0) LoadTerrainCategory(); };
			// An outside crown-model change also reloads the bottom-height display, because that
			// display shows the drawn crown bottom height.
			crown_cnt.CrownModel.Changed += (s, e) =>
			{
				if (crown_model_busy == 0)
				{
					LoadCrownModel();
					LoadCrownBottomHeightDisplay();
				}
			};

			// Positive infinity means no layer has supplied a valid safety factor yet.
			// UpdateSafetyFactor keeps this value when none is valid.
			safety_factor = double.PositiveInfinity;
		}

		/// <summary>
		/// Re-entrancy counters. A Load or Save method raises its counter before writing to one
		/// side and lowers it afterwards, and the handler on the other side skips while the counter
		/// is non-zero.
		/// </summary>
		private int force_busy;

		private int calculated_wind_height_busy;

		/// <summary>
		/// Checked by both the wind-model and the terrain-category panel handlers in SetupGui.
		/// Neither handler saves while LoadWindModel2 or SaveWindModel2 is running.
		/// </summary>
		private int wind_model2_busy;

		private int terrain_category_busy;

		private int uniform_wind_velocity_busy;

		private int en1991_wind_velocity_busy;

		private int dry_air_temperature_busy;

		private int crown_model_busy;

		private int manual_crown_area_busy;

		private int cch_busy;

		private int crown_cog_height_display;

		private int mcth_busy;

		private int cbh_busy;

		private int crown_bottom_height_display;

		private int crown_area_display;

		private int crown_top_height_display;

		/// <summary>
		/// The tree being evaluated. Its Layers list supplies every row of the layer list and the
		/// indices used by SelectLayer, UpdateView and SelectedLayerIndex.
		/// </summary>
		private TreeContent tree_cnt;

		/// <summary>
		/// Holds the setting tree where image-editor algorithms are persisted. It is looked up in
		/// SetupData because LoadSettings, called from SetupGui, needs it.
		/// </summary>
		private GeneralContent tree_dynamic_properties;

		private CrownContent crown_cnt;

		/// <summary>
		/// Lowest valid safety factor over all layers, computed by UpdateSafetyFactor and pushed to
		/// the panel by LoadSafetyFactor.
		/// </summary>
		private double safety_factor;

		private int tilt_dir_busy;

		private int manual_tilt_angle_busy;

		private int drawn_tilt_angle_busy;

		#endregion Content Data Access

		#region Measurements

		/// <summary>
		/// Configures access to the unit of measure context for measurements.
		/// </summary>
		/// <param name="unitsService">Injected unit of measure service reference.</param>
		/// <exception cref="ArgumentNullException"><paramref name="unitsService"/> is null.</exception>
		private void SetupMeasurements(IUnitsService unitsService)
		{
			Ensure.IsNotNull(unitsService, "unitsService");

			this.unitsService = unitsService;
			// A later measurement-system change reloads the unit-bearing values and the selected
			// layer's readouts.
			this.unitsService.MeasurementSystemChanged += OnMeasurementSystemChanged;
		}

		/// <summary>
		/// Releases access to the unit of measure context for measurements.
		/// </summary>
		private void ReleaseMeasurements()
		{
			if (unitsService != null)
			{
				unitsService.MeasurementSystemChanged -= OnMeasurementSystemChanged;
				unitsService = null;
			}
		}

		/// <summary>
		/// Only yield strength, wind force and wind height are reloaded here. UpdateView then
		/// refreshes the readouts of the selected layer.
		/// </summary>
		private void OnMeasurementSystemChanged(object sender, EventArgs e)
		{
			LoadYieldStrength();
			LoadCalculatedWindForce();
			LoadCalculatedWindHeight();
			UpdateView();
		}

		private IUnitsService unitsService;

		#endregion Measurements

		#region Drag Factor

		private void LoadDragFactor()
		{
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");

			// An invalid drag factor is shown as empty (null) instead of its stored value.
			gui.DragFactor = crown_cnt.DragFactor.IsValid ? crown_cnt.DragFactor.Value : (double?)null;
		}

		#endregion Drag Factor

		#region Yield Strength

		private void LoadYieldStrength()
		{
			Ensure.IsNotNull(gui, "gui");

			// Yield strength has no busy counter, since nothing in this class writes it back to
			// the content.
			gui.YieldStrengthInMPa = tree_cnt.YieldStrength.Value;
		}

		#endregion Yield Strength

		#region Wind Force

		private void LoadCalculatedWindForce()
		{
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");

			++force_busy;
			gui.CalculatedCrownForceInNewtons = crown_cnt.CalculatedWindForce.Value;
			--force_busy;
		}

		#endregion Wind Force

		#region Wind Height

		private void LoadCalculatedWindHeight()
		{
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");

			++calculated_wind_height_busy;
			gui.CalculatedTreeCenterHeightInMeters = crown_cnt.CalculatedWindHeight.Value;
			--calculated_wind_height_busy;
		}

		#endregion Wind Height

		#region Wind Model

		private void LoadWindModel2()
		{
			Ensure.IsNotDisposed(this, "this");
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");

			++wind_model2_busy;

			gui.SelectedWindModel = crown_cnt.WindModelToUse.Value;

			--wind_model2_busy;
		}

		private void SaveWindModel2()
		{
			Ensure.IsNotDisposed(this, "this");
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");

			// If the content raises WindModelToUse.Changed during this assignment, the handler
			// sees the raised counter and skips LoadWindModel2.
			++wind_model2_busy;
			crown_cnt.WindModelToUse.Value = gui.SelectedWindModel;
			--wind_model2_busy;
		}

		private void LoadTerrainCategory()
		{
			Ensure.IsNotDisposed(this, "this");
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");

			++terrain_category_busy;

			gui.SelectedTerrainCategory = crown_cnt.TerrainCategory.Value;

			--terrain_category_busy;
		}

		private void SaveTerrainCategory()
		{
			Ensure.IsNotDisposed(this, "this");
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");

			++terrain_category_busy;
			crown_cnt.TerrainCategory.Value = gui.SelectedTerrainCategory;
			--terrain_category_busy;
		}

		private void SaveUniformWindVelocity()
		{
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");

			++uniform_wind_velocity_busy;
			crown_cnt.UniformWindVelocity.Value = gui.UniformWindVelocityInMps;
			--uniform_wind_velocity_busy;
		}

		private void LoadUniformWindVelocity()
		{
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");

			++uniform_wind_velocity_busy;
			gui.UniformWindVelocityInMps = crown_cnt.UniformWindVelocity.Value;
			--uniform_wind_velocity_busy;
		}

		private void SaveEN1991BaseWindVelocity()
		{
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");

			++en1991_wind_velocity_busy;
			crown_cnt.EN1991BaseWindVelocity.Value = gui.EN1991BaseWindVelocityInMps;
			--en1991_wind_velocity_busy;
		}

		private void LoadEN1991BaseWindVelocity()
		{
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");

			++en1991_wind_velocity_busy;
			gui.EN1991BaseWindVelocityInMps = crown_cnt.EN1991BaseWindVelocity.Value;
			--en1991_wind_velocity_busy;
		}

		private void SaveDryAirTemperature()
		{
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");
			++dry_air_temperature_busy;
			crown_cnt.DryAirTemperatureInCelsius.Value = gui.DryAirTemperatureInCelsius;
			--dry_air_temperature_busy;
		}

		private void LoadDryAirTemperature()
		{
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");

			++dry_air_temperature_busy;
			gui.DryAirTemperatureInCelsius = crown_cnt.DryAirTemperatureInCelsius.Value;
			--dry_air_temperature_busy;
		}

		#endregion Wind Model

		#region Crown Model

		private void LoadCrownModel()
		{
			Ensure.IsNotDisposed(this, "this");
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");

			++crown_model_busy;

			gui.SelectedCrownModel = crown_cnt.CrownModel.Value;

			--crown_model_busy;
		}

		private void SaveCrownModel()
		{
			Ensure.IsNotDisposed(this, "this");
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");

			++crown_model_busy;
			crown_cnt.CrownModel.Value = gui.SelectedCrownModel;
			--crown_model_busy;
		}

		#endregion Crown Model

		#region Crown Area

		private void LoadManualCrownArea()
		{
			Ensure.IsNotDisposed(this, "this");
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");

			++manual_crown_area_busy;

			gui.ManualCrownAreaInSquareMeters = crown_cnt.ManualCrownArea.Value;

			--manual_crown_area_busy;
		}

		private void SaveManualCrownArea()
		{
			Ensure.IsNotDisposed(this, "this");
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");

			++manual_crown_area_busy;
			// The manual area is stored only while the Manual crown model is selected. In other
			// models the panel edit is not saved, though the counter is still raised and lowered.
			if (gui.SelectedCrownModel == CrownModel.Manual)
			{
				crown_cnt.ManualCrownArea.Value = gui.ManualCrownAreaInSquareMeters;
			}
			--manual_crown_area_busy;
		}

		private void LoadManualCrownCenterOfGravityHeight()
		{
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");

			++cch_busy;
			gui.ManualCrownCenterOfGravityHeightInMeters = crown_cnt.ManualCrownCenterOfGravityHeight.Value;
			--cch_busy;
		}

		private void SaveManualCrownCenterOfGravityHeight()
		{
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");

			++cch_busy;
			crown_cnt.ManualCrownCenterOfGravityHeight.Value = gui.ManualCrownCenterOfGravityHeightInMeters;
			--cch_busy;
		}

		private void LoadCrownCenterOfGravityHeightDisplay()
		{
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");
			++crown_cog_height_display;
			gui.CrownCenterOfGravityHeightDisplayInMeters = crown_cnt.CrownCenterOfGravityHeightInMeters.Value;
			--crown_cog_height_display;
		}

		private void LoadManualCrownTopHeight()
		{
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");

			++mcth_busy;
			gui.ManualCrownTopHeightInMeters = crown_cnt.ManualCrownTopHeight.Value;
			--mcth_busy;
		}

		private void SaveManualCrownTopHeight()
		{
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");

			++mcth_busy;
			crown_cnt.ManualCrownTopHeight.Value = gui.ManualCrownTopHeightInMeters;
			--mcth_busy;
		}

		private void LoadManualCrownBottomHeight()
		{
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");

			++cbh_busy;
			gui.ManualCrownBottomHeightInMeters = crown_cnt.ManualCrownBottomHeight.Value;
			--cbh_busy;
		}

		private void SaveManualCrownBottomHeight()
		{
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");

			++cbh_busy;
			crown_cnt.ManualCrownBottomHeight.Value = gui.ManualCrownBottomHeightInMeters;
			--cbh_busy;
		}

		private void LoadCrownBottomHeightDisplay()
		{
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");
			++crown_bottom_height_display;
			// A missing drawn bottom height is shown as the default value of its type instead of
			// being left empty.
			gui.CrownBottomHeightDisplayInMeters = crown_cnt.DrawnCrownBottomHeightInMeters.GetValueOrDefault();
			--crown_bottom_height_display;
		}

		private void LoadCrownAreaDisplay()
		{
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");
			++crown_area_display;
			// The total crown area is a plain property with its own
			// TotalCrownAreaInSquareMetersChanged event, which SetupData guards with
			// crown_area_display.
			gui.CrownAreaDisplayInSquareMeters = crown_cnt.TotalCrownAreaInSquareMeters;
			--crown_area_display;
		}

		private void LoadCrownTopHeightDisplay()
		{
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");
			++crown_top_height_display;
			gui.CrownTopHeightDisplayInMeters = crown_cnt.TotalTreeHeightInMeters.Value;
			--crown_top_height_display;
		}

		#endregion Crown Area

		#region Layer Queries

		/// <summary>
		/// Takes the minimum over the layers whose statical safety factor is valid. For example,
		/// layers with 150, 80 and an invalid factor give 80, and with no valid layer the result
		/// stays positive infinity.
		/// </summary>
		private void UpdateSafetyFactor()
		{
			safety_factor = double.PositiveInfinity;
			foreach (var layer in tree_cnt.Layers)
				if (layer.StaticalContent.Value.SafetyFactor.IsValid && layer.StaticalContent.Value.SafetyFactor.Value < safety_factor)
					safety_factor = layer.StaticalContent.Value.SafetyFactor.Value;
		}

		/// <summary>
		/// Only pushes the cached value. Call UpdateSafetyFactor first, as every panel handler in
		/// SetupGui does, so the panel reflects new content.
		/// </summary>
		private void LoadSafetyFactor()
		{
			Ensure.IsNotNull(gui, "gui");
			gui.GlobalSafetyFactor = safety_factor;
		}

		#endregion Layer Queries

		#region Tilt Direction

		private void LoadTiltDirection()
		{
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");

			++tilt_dir_busy;
			// The direction is stored in radians, and both directions of conversion go through
			// TreeTiltDirection. Any change to the panel's unit belongs in that helper.
			gui.TiltDirectionInOldDegrees = TreeTiltDirection.ConvertToDegrees(crown_cnt.TiltDirectionInRadians.Value);
			--tilt_dir_busy;
		}

		private void SaveTiltDirection()
		{
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");

			++tilt_dir_busy;
			crown_cnt.TiltDirectionInRadians.Value = TreeTiltDirection.ConvertToRadians(gui.TiltDirectionInOldDegrees);
			--tilt_dir_busy;
		}

		#endregion Tilt Direction

		#region Angle

		private void LoadManualTiltAngle()
		{
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");

			++manual_tilt_angle_busy;
			// In the GUI, we use a "horizontal" angle of 0 to 90 degrees
			// but the contetn data uses a "vertical" angle of 0 to 90 degrees
			// The conversion between the two is subtracting from 90
			// Examples:
			//  gui 0 degrees horizontal = 90 degrees vertical = π/2 radian
			//  gui 45 degrees horizontal = 45 degrees vertical = π/4 radian
			//  gui 90 degrees horizontal = 0 degrees vertical = 0 radian
			// Convert content radians to degrees and then from "vertical" back to "horizontal"
			var horizontalDeg = crown_cnt.ManualTiltAngleInRadians.Value * (180 / Math.PI);
			// The clamp keeps the panel value within 0–90. A stored 30° (π/6) shows as 60. A
			// stored 100° (about 1.745 rad) gives 90 − 100 = −10, which shows as 0.
			gui.ManualTiltAngleInDegrees = Math.Max(0, Math.Min(90, 90 - horizontalDeg));
			--manual_tilt_angle_busy;
		}

		private void SaveManualTiltAngle()
		{
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");

			// Example: a panel value of 60 is stored as (90 − 60) × π/180 = π/6 ≈ 0.524 rad.
			++manual_tilt_angle_busy;
			// In the GUI, we use a "horizontal" angle of 0 to 90 degrees
			// but the contetn data uses a "vertical" angle of 0 to 90 degrees
			// The conversion between the two is subtracting from 90
			// Examples:
			//  gui 0 degrees horizontal = 90 degrees vertical = π/2 radian
			//  gui 45 degrees horizontal = 45 degrees vertical = π/4 radian
			//  gui 90 degrees horizontal = 0 degrees vertical = 0 radian
			crown_cnt.ManualTiltAngleInRadians.Value =
				(90d - gui.ManualTiltAngleInDegrees) * (Math.PI / 180);
			--manual_tilt_angle_busy;
		}

		private void LoadDrawnTiltAngle()
		{
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");

			++drawn_tilt_angle_busy;
			// The flag is copied first because it decides which angle is shown. When it is off,
			// the manual angle is loaded instead, under its own counter.
			gui.DrawnModelUsesDrawnTiltAngle =
				crown_cnt.DrawnModelUsesDrawnTiltAngle;
			if (crown_cnt.DrawnModelUsesDrawnTiltAngle)
			{
				// In the GUI, we use a "horizontal" angle of 0 to 90 degrees
				// but the contetn data uses a "vertical" angle of 0 to 90 degrees
				// The conversion between the two is subtracting from 90
				// Examples:
				//  gui 0 degrees horizontal = 90 degrees vertical = π/2 radian
				//  gui 45 degrees horizontal = 45 degrees vertical = π/4 radian
				//  gui 90 degrees horizontal = 0 degrees vertical = 0 radian
				// Convert content radians to degrees and then from "vertical" back to "horizontal"
				var horizontalDeg = crown_cnt.DrawnTiltAngleInRadians.Value * (180 / Math.PI);
				gui.DrawnTiltAngleInDegrees = Math.Max(0, Math.Min(90, 90 - horizontalDeg));
			}
			else
			{
				LoadManualTiltAngle();
			}
			--drawn_tilt_angle_busy;
		}

		private void SaveDrawnTiltAngle()
		{
			Ensure.IsNotNull(gui, "gui");
			Ensure.IsNotNull(crown_cnt, "crown_cnt");

			++drawn_tilt_angle_busy;
			// Saving follows the same flag. When it is off, the panel's manual angle is saved
			// through SaveManualTiltAngle, and no drawn angle is written.
			crown_cnt.DrawnModelUsesDrawnTiltAngle =
				gui.DrawnModelUsesDrawnTiltAngle;
			if (crown_cnt.DrawnModelUsesDrawnTiltAngle)
			{
				// In the GUI, we use a "horizontal" angle of 0 to 90 degrees
				// but the contetn data uses a "vertical" angle of 0 to 90 degrees
				// The conversion between the two is subtracting from 90
				// Examples:
				//  gui 0 degrees horizontal = 90 degrees vertical = π/2 radian
				//  gui 45 degrees horizontal = 45 degrees vertical = π/4 radian
				//  gui 90 degrees horizontal = 0 degrees vertical = 0 radian
				crown_cnt.DrawnTiltAngleInRadians.Value =
					(90d - gui.DrawnTiltAngleInDegrees) * (Math.PI / 180);
			}
			else
			{
				SaveManualTiltAngle();
			}
			--drawn_tilt_angle_busy;
		}

		#endregion Angle

		#region Calculations

		/// <summary>
		/// Stale velocity maps are refreshed on each layer first, so the safety factors read
		/// afterwards come from layers whose maps are up to date.
		/// </summary>
		private void RunCalculations()
		{
			// These need to be up to date
			foreach (LayerContent layer in tree_cnt.Layers)
			{
				if (!layer.VelocityMapContent.Value.IsMapUpToDate)
				{
					layer.VelocityMapContent.Value.UpdateMap();
				}
			}

			UpdateSafetyFactor();
			LoadSafetyFactor();
		}

		#endregion Calculations

		#region Gui

		/// <summary>
		/// The panel owned by this controller. It is exposed through Panel and disposed in
		/// Dispose(true).
		/// </summary>
		private EvaluationPanel gui;

		private ImageContainerContent image_container_content;

		public Control Panel { get { return gui; } }

		/// <summary>
		/// Runs once. The first time the panel becomes visible, it starts listening to editor
		/// selection changes, detaches itself and fills the editor controls.
		/// </summary>
		private void OnGuiVisibleChanged(object sender, EventArgs e)
		{
			if (gui.Visible)
			{
				image_container_editor.SelectedIndicesChanged += ImageContainerEditor_SelectedIndicesChanged;
				gui.VisibleChanged -= OnGuiVisibleChanged;

				UpdateImageEditorControls();
			}
		}

		private void SetupGui()
		{
			// The editor allows a single selection only. SelectedImageContainerImageInfo and
			// RotateCurrentImage rely on this by reading only the first selected index.
			image_container_editor = registry.GetOne<IImageContainerContentEditorProvider>().Get();
			image_container_editor.ListAlignment = ListViewAlignment.Left;
			image_container_editor.TitleWrap = false;
			image_container_editor.MultiSelect = false;

			gui = new EvaluationPanel(image_container_editor);
			gui.SetupMeasurement(registry.GetPrefered<IUnitsService>());
			gui.SetupTranslation(translator);
			// GuiLanguageChanged removes this subscription itself once the controller or the panel
			// has been disposed.
			translator.LanguageChanged += GuiLanguageChanged;
			gui.VisibleChanged += OnGuiVisibleChanged;

			// Opens the crown-area calculator modally, prefilled from stored parameters. On OK
			// with both width and height entered, the parameters are stored, the crown model
			// switches to Calculator, and the drawn calculators are cleared. The layer list and
			// safety factor are then recomputed.
			gui.CalculatorCrownModelViewRequested += (s, e) =>
			{
				using var calculatorForm = new CrownAreaCalculatorForm(unitsService);
				// Allow power user to disable Custom Factor for non-Uniform models.
				calculatorForm.IsCustomFactorEnabled = gui.SelectedWindModel == WindModel.Uniform;
				calculatorForm.SetupTranslation(translator);

				// Update form from saved parameters, if any
				if (crown_cnt.CrownCalculatorParams.IsValid
					&& crown_cnt.CrownCalculatorParams.NotNullReference())
				{
					calculatorForm.WidthInMetres = crown_cnt.CrownCalculatorParams.Value.Width;
					calculatorForm.HeightInMetres = crown_cnt.CrownCalculatorParams.Value.Height;
					calculatorForm.CrownShape = crown_cnt.CrownCalculatorParams.Value.Shape;
					calculatorForm.CustomFactor = crown_cnt.CrownCalculatorParams.Value.CustomFactor;
				}

				if (calculatorForm.ShowDialog(gui) == DialogResult.OK
					&& calculatorForm.WidthInMetres.HasValue
					&& calculatorForm.HeightInMetres.HasValue)
				{
					crown_cnt.CrownCalculatorParams.Value = new CrownContent.CrownCalculatorParameters(
							calculatorForm.CrownShape,
							calculatorForm.WidthInMetres.Value,
							calculatorForm.HeightInMetres.Value,
							calculatorForm.CustomFactor
						);
					// This writes through crown_cnt directly with crown_model_busy at zero. If the
					// content raises CrownModel.Changed, its handler therefore reloads the panel's
					// crown model and bottom-height display.
					crown_cnt.CrownModel.Value = CrownModel.Calculator;
					gui.HasValidCrownCalculatorParams = true;

					// Clear the other saved calculator state, since only one can be current.
					crown_cnt.DrawnAreaCalculator = null;
					crown_cnt.DrawnCrownAreaOnlyCalculator = null;

					UpdateLayerLists();
					UpdateSafetyFactor();
					LoadSafetyFactor();
				}
			};
			// Calculator parameters count as valid only when both width and height are present and
			// their product is non-zero. For example, 4 × 3 gives true, while 4 × 0 gives false.
			gui.HasValidCrownCalculatorParams =
				crown_cnt.CrownCalculatorParams.Value is { Width: { } width, Height: { } height }
				&& width * height != 0;
			// A drawing change stores fresh calculators from the panel on the crown content. It
			// then rebuilds the list, recomputes the safety factor and reloads the drawn bottom
			// height.
			gui.DrawnCrownAreaChanged += (s, e) =>
			{
				if (IsDisposed || crown_cnt is null)
					return;

				// update shared content in one place
				crown_cnt.DrawnAreaCalculator = gui.GetDrawnAreaCalculator();
				crown_cnt.DrawnCrownAreaOnlyCalculator = gui.GetDrawnCrownAreaOnlyCalculator();

				UpdateLayerLists();
				UpdateSafetyFactor();
				LoadSafetyFactor();
				LoadCrownBottomHeightDisplay();
			};
			// The panel-edit handlers below share one pattern. Each skips if the controller is
			// disposed or the matching counter shows the change came from a Load method; otherwise
			// it saves the value, rebuilds the layer list, and recomputes and shows the minimum
			// safety factor.
			gui.ManualCrownAreaInSquareMetersChanged += (s, e) =>
			{
				if (!IsDisposed && manual_crown_area_busy == 0)
				{
					SaveManualCrownArea();
					UpdateLayerLists();
					UpdateSafetyFactor();
					LoadSafetyFactor();
				}
			};
			// Editing the top height also replaces the drawn calculators on the content, as do
			// edits to bottom height, wind model and crown model below.
			gui.ManualCrownTopHeightInMetersChanged += (s, e) =>
			{
				if (!IsDisposed && mcth_busy == 0)
				{
					SaveManualCrownTopHeight();
					// update shared content in one place
					crown_cnt.DrawnAreaCalculator = gui.GetDrawnAreaCalculator();
					crown_cnt.DrawnCrownAreaOnlyCalculator = gui.GetDrawnCrownAreaOnlyCalculator();
					UpdateLayerLists();
					UpdateSafetyFactor();
					LoadSafetyFactor();
				}
			};
			gui.ManualCrownCenterOfGravityHeightInMetersChanged += (s, e) =>
			{
				if (!IsDisposed && cch_busy == 0)
				{
					SaveManualCrownCenterOfGravityHeight();
					UpdateLayerLists();
					UpdateSafetyFactor();
					LoadSafetyFactor();
				}
			};
			gui.ManualCrownBottomHeightInMetersChanged += (s, e) =>
			{
				if (!IsDisposed && cbh_busy == 0)
				{
					SaveManualCrownBottomHeight();
					// update shared content in one place
					crown_cnt.DrawnAreaCalculator = gui.GetDrawnAreaCalculator();
					crown_cnt.DrawnCrownAreaOnlyCalculator = gui.GetDrawnCrownAreaOnlyCalculator();
					UpdateLayerLists();
					UpdateSafetyFactor();
					LoadSafetyFactor();
				}
			};
			// A wind-model change saves the terrain category as well, so both stored values match
			// the panel.
			gui.SelectedWindModelChanged += (s, e) =>
			{
				if (!IsDisposed && wind_model2_busy == 0)
				{
					SaveWindModel2();
					SaveTerrainCategory();
					// update shared content in one place
					crown_cnt.DrawnAreaCalculator = gui.GetDrawnAreaCalculator();
					crown_cnt.DrawnCrownAreaOnlyCalculator = gui.GetDrawnCrownAreaOnlyCalculator();
					UpdateLayerLists();
					UpdateSafetyFactor();
					LoadSafetyFactor();
				}
			};
			gui.SelectedTerrainCategoryChanged += (s, e) =>
			{
				if (!IsDisposed && wind_model2_busy == 0)
				{
					SaveTerrainCategory();
					UpdateLayerLists();
					UpdateSafetyFactor();
					LoadSafetyFactor();
				}
			};
			gui.UniformWindVelocityInMpsChanged += (s, e) =>
			{
				if (!IsDisposed && uniform_wind_velocity_busy == 0)
				{
					SaveUniformWindVelocity();
					UpdateLayerLists();
					UpdateSafetyFactor();
					LoadSafetyFactor();
				}
			};
			gui.EN1991BaseWindVelocityInMpsChanged += (s, e) =>
			{
				if (!IsDisposed && en1991_wind_velocity_busy == 0)
				{
					SaveEN1991BaseWindVelocity();
					UpdateLayerLists();
					UpdateSafetyFactor();
					LoadSafetyFactor();
				}
			};
			gui.DryAirTemperatureInCelsiusChanged += (s, e) =>
			{
				if (!IsDisposed && dry_air_temperature_busy == 0)
				{
					SaveDryAirTemperature();
					UpdateLayerLists();
					UpdateSafetyFactor();
					LoadSafetyFactor();
				}
			};
			gui.SelectedCrownModelChanged += (s, e) =>
			{
				// Crown-model edits are ignored while the constructor has
				// IsLoadingInitialWindModel set. Switching to Drawn selects the first drawn image.
				if (!IsDisposed && crown_model_busy == 0 && !gui.IsLoadingInitialWindModel)
				{
					SaveCrownModel();
					// update shared content in one place
					crown_cnt.DrawnAreaCalculator = gui.GetDrawnAreaCalculator();
					crown_cnt.DrawnCrownAreaOnlyCalculator = gui.GetDrawnCrownAreaOnlyCalculator();
					UpdateLayerLists();
					UpdateSafetyFactor();
					LoadSafetyFactor();
					if (gui.SelectedCrownModel == CrownModel.Drawn)
					{
						SelectFirstDrawnImage();
					}
				}
			};
			gui.TiltDirectionInOldDegreesChanged += (s, e) =>
			{
				if (!IsDisposed && tilt_dir_busy == 0)
				{
					SaveTiltDirection();
					UpdateLayerLists();
					UpdateSafetyFactor();
					LoadSafetyFactor();
				}
			};
			gui.ManualTiltAngleInDegreesChanged += (s, e) =>
			{
				if (!IsDisposed && manual_tilt_angle_busy == 0)
				{
					SaveManualTiltAngle();
					UpdateLayerLists();
					UpdateSafetyFactor();
					LoadSafetyFactor();
				}
			};
			// One handler serves both the drawn-angle flag and the drawn angle value, since
			// SaveDrawnTiltAngle writes both together.
			EventHandler OnDrawnTiltAngleChanged = (s, e) =>
			{
				if (!IsDisposed && drawn_tilt_angle_busy == 0)
				{
					SaveDrawnTiltAngle();
					UpdateLayerLists();
					UpdateSafetyFactor();
					LoadSafetyFactor();
				}
			};
			gui.DrawnModelUsesDrawnTiltAngleChanged += OnDrawnTiltAngleChanged;
			gui.DrawnTiltAngleInDegreesChanged += OnDrawnTiltAngleChanged;
			// Selecting a layer row refreshes the readouts and the map, and enables layer-map
			// export only for a single selection. It raises ItemSelectionChanged unless this
			// controller is setting the selection itself.
			gui.StaticalLayerList.SelectedIndexChanged += (s, e) =>
			{
				if (!IsDisposed)
				{
					UpdateView();
					gui.ExportLayerMapImageEnabled = gui.StaticalLayerList.SelectedIndices.Count == 1;

					if (selected_item_busy == 0)
						OnItemSelectionChanged();
				}
			};
			// Activation recomputes the model and rebuilds the list with selected_item_busy
			// raised, then re-enables layer map rendering. Deactivation switches rendering off.
			gui.IsActiveChanged += (s, e) =>
			{
				if (!IsDisposed)
				{
					// need to update up often, because the content is shared with other displays
					if (gui.IsActive)
					{
						// update model
						RunCalculations();
						// update view - update without selecting the first item, since that belongs to the next tab
						++selected_item_busy;
						UpdateLayerLists();
						--selected_item_busy;

						// NOTE: OpenGl is not thread safe, so to guarantee that no other draw calls are made while we are
						// disabling the render, we only do one per thread at a time
						gui.LayerMap_Renderer.RenderWindow.Activate(true);
						gui.LayerMap_Renderer.RenderEnabled = true;
						UpdateCustomVelocityLimitsWarningLabel();
					}
					else
					{
						gui.LayerMap_Renderer.RenderEnabled = false;
					}
				}
			};
			// When the panel reports an invalid drawn shape, the image's algorithms are cleared
			// and the editor refreshed. A localized warning is then shown through Invoke on the
			// panel.
			gui.PictureBoxAlgorithmError += (s, e) =>
			{
				if (!IsDisposed)
				{
					RemoveAlgorithmsFromImage(SelectedImageContainerImageInfo);
					UpdateImageEditorControls();

					gui.Invoke(
						new Action(() =>
						{
							MessageBox.Show(gui.ParentForm,
								translator.GetCatalog("EvaluationPanel").GetTextWithFallback("InvalidImageShapeDrawn_ErrorMessage", translator.Language),
								translator.GetCatalog("Common").GetTextWithFallback("Error", translator.Language),
								MessageBoxButtons.OK, MessageBoxIcon.Warning);
						}
						)
						);
				}
			};
			// Clearing the drawn lines empties the selected image's algorithm collection and
			// persists the change.
			gui.DrawnLinesCleared += () =>
			{
				if (IsDisposed)
					return;

				var imgInfo = SelectedImageContainerImageInfo;
				if (imgInfo != null)
				{
					RemoveAlgorithmsFromImage(imgInfo);
				}

				SaveSettings();
			};
			// Only Item2 of the event tuple is used, as the clockwise flag.
			gui.RotateButtonClicked += t =>
			{
				RotateCurrentImage(t.Item2);
			};
			// Any panel state change persists the image-editor settings.
			gui.StateChanged += (s, e) => SaveSettings();
			gui.TakeEditorImageSnapshot += ExportEditorImage;
			gui.TakeLayerMapSnapshot += ExportLayerMapImage;

			gui.Splitter.Panel1.AutoScroll = true;

			// The image container is found under the tree's parent. The dictionary must exist
			// before LoadSettings fills it. LoadSettings must run before the collection handler
			// below, which adds a collection only for images without one, so restored algorithms
			// are kept.
			image_container_content = (ImageContainerContent)tree_cnt.Parent.Find("ImageContainer");
			((IDataEditor<ImageContainerContent>)image_container_editor).Data = image_container_content;
			pictureBoxAlgorithms = new System.Collections.Generic.Dictionary<ImageContainerContent.ImageInfo, PictureBoxAlgorithmCollection>();
			LoadSettings();
			image_container_content.Images.CollectionChanged += ImageContainer_CollectionChanged;
			// Images already present are passed through the Add path, so each gets an algorithm
			// collection, and the combined state is then saved.
			if (image_container_content.Images.Count != 0)
			{
				ImageContainer_CollectionChanged(image_container_content.Images,
					new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add,
					(System.Collections.IList)image_container_content.Images.ToArray()));
			}
			UpdateImageEditorControls();
		}

		/// <summary>
		/// Rebuilds every row of the layer list from tree_cnt.Layers and restores the earlier
		/// single selection. It returns at once if the controller or panel is disposed.
		/// </summary>
		private void UpdateLayerLists()
		{
			if (IsDisposed || gui == null || gui.IsDisposed)
				return;

			// remember selection
			int selected_index = -1;
			// Only a single selection is remembered. With none or several rows selected, the first
			// row is selected after the rebuild.
			if (gui.StaticalLayerList.SelectedIndices.Count == 1)
				selected_index = gui.StaticalLayerList.SelectedIndices[0];

			// mark everyting as unselected
			SetLayerView(null);

			var translations = new EvaluationTranslations(translator, unitsService);

			// set our list items
			gui.StaticalLayerList.BeginUpdate();
			gui.StaticalLayerList.Items.Clear();
			foreach (var layer in tree_cnt.Layers)
			{
				// Columns in order are an empty first cell, name, layer height ("0" without a
				// valid plane), decayed area ratio, safety factor and risk rating. The last two
				// start empty and are filled below.
				var item = gui.StaticalLayerList.Items.Add(string.Empty);
				item.SubItems.Add(layer.LayerName.Value);
				item.SubItems.Add(layer.SpatialContent.Value.Plane.IsValid ? translations.ToLayerHeight(layer.SpatialContent.Value.Plane.Value.Center.Z) : "0");
				item.SubItems.Add(translations.ToDecayedAreaRatio(layer.AreaMapContent.Value.DecayedAreaRatio.Value));
				item.SubItems.Add(string.Empty); // layer safety factor
				item.SubItems.Add(string.Empty); // layer risk rating

				if (layer.AreaMapContent.IsValid)
				{
					// fill in our statical denormalized columns

					// Checks whether the current layer has user-defined velocity limits set.
					var usesCustomVelocityLimits = layer.ReferenceVelocityContent.IsValid
						&& layer.ReferenceVelocityContent.Value?.UsesCustomVelocityLimits?.Value == true;

					// Shows the unsafe velocity band.
					var shouldSkipSafetyFactorCalculation = DebugAppSettings.UnlockVelocityLimits.Value && usesCustomVelocityLimits;

					// Factor and rating stay blank when the factor is invalid, or when unlocked
					// debug velocity limits meet custom limits on this layer.
					if (layer.StaticalContent.Value.SafetyFactor.IsValid && !shouldSkipSafetyFactorCalculation)
					{
						item.SubItems[4].Text = translations.ToLayerSafetyFactor(layer.StaticalContent.Value.SafetyFactor.Value);
						item.SubItems[5].Text = translations.ToRiskRating(layer.StaticalContent.Value.SafetyFactor.Value);
					}
				}
			}
			gui.StaticalLayerList.EndUpdate();

			// restore selection
			if (gui.StaticalLayerList.Items.Count > 0)
			{
				// Example: if row 3 was selected before and only two rows exist now, row 0 is
				// selected instead.
				if (0 <= selected_index && selected_index < gui.StaticalLayerList.Items.Count)
					gui.StaticalLayerList.SelectedIndices.Add(selected_index);
				else
					gui.StaticalLayerList.SelectedIndices.Add(0);
			}
		}

		/// <summary>
		/// Exports the image being edited, with its drawings, at the original image size. It
		/// returns early when no image is being edited or no image container exists.
		/// </summary>
		private void ExportEditorImage(object sender, EventArgs e)
		{
			if (!gui.IsEditingImage)
				return;
			// get an existing "ImageContainer"
			ImageContainerContent container = (ImageContainerContent)tree_cnt.Root.TryFind("ImageContainer");
			if (container == null)
				return;
			// let the user decide what to do
			var defaultTitle = string.Format(
				translator.GetCatalog("EvaluationPanel").GetText("ImageEditorExport_Name"),
				selected_image.Title);
			// Float division keeps the fraction. For example, 1600 × 1200 gives 1.333, which fixes
			// the dialog's aspect ratio.
			var aspectRatio = (float)gui.OriginalImageSize.Width / gui.OriginalImageSize.Height;
			string saveFilePath; // set by dialog below
			using (var dialog = new SnapshotPictureForm())
			{
				dialog.SetupTranslation(registry.TryGetPrefered<ITranslator>());
				dialog.Title = defaultTitle;
				dialog.FixedAspectRatio = aspectRatio;
				dialog.OriginalImageSizePx = gui.CurrentImageSize;
				dialog.CustomImageSizePx = gui.CurrentImageSize;
				dialog.CustomDPI = 96;
				dialog.IsCustomImageSize = settings.ReadBoolean("/LastUsedData/SnapshotPicture/CustomSize", true);
				dialog.MeasurementSystem = unitsService.MeasurementSystem;
				dialog.ShowCustomSizeInPixels = true;
				dialog.ProjectFilePath = ProjectController.CurrentProjectContent?.TryGetPhysicalFilePath();

				dialog.HideSizeControls();
				// Cancelling stops the export before any image is produced.
				if (dialog.ShowDialog(gui.FindForm()) == DialogResult.Cancel)
					return;
				// The dialog may change the title and choose a file path. A non-empty path saves
				// to disk with generated EXIF at 96 DPI; otherwise the image is added to the
				// container under the title.
				defaultTitle = dialog.Title;
				saveFilePath = dialog.SaveFilePath;
			}
			// grab our image
			var img = gui.ExportEditedImage(gui.OriginalImageSize.Width, gui.OriginalImageSize.Height);
			// display our image
			if (!string.IsNullOrEmpty(saveFilePath))
				SnapshotPictureForm.SaveAndDisposeImage_WithGeneratedExif(ref img, saveFilePath, 96, ProjectController.CurrentProjectContent);
			else
				container.AddAndDisposeImage_NoExifCheck(ref img, defaultTitle, 96);
		}

		/// <summary>
		/// Exports the selected layer's map at either the on-screen size or a custom size rendered
		/// off-screen. Exactly one row must be selected.
		/// </summary>
		private void ExportLayerMapImage(object sender, EventArgs e)
		{
			if (gui.StaticalLayerList.SelectedIndices.Count != 1)
				return;

			// get an existing "ImageContainer"
			ImageContainerContent container = (ImageContainerContent)tree_cnt.Root.TryFind("ImageContainer");
			if (container == null)
			{
				Log.FLog.Warn("ImageContainer not found.");
				return;
			}
			// let the user decide what to do
			var defaultTitle = tree_cnt.Layers[gui.StaticalLayerList.SelectedIndices[0]].LayerName.Value + " - " + CsvTranslations.Get("EvaluationPanel", "LayerMap_TabPage");
			// Size and DPI default to the values last stored by this export, falling back to the
			// SnapshotPictureForm defaults.
			int widthInPixels = settings.ReadInt32("/LastUsedData/SnapshotPicture/Width", SnapshotPictureForm.DefaultCustomWidth);
			int heightInPixels = settings.ReadInt32("/LastUsedData/SnapshotPicture/Height", SnapshotPictureForm.DefaultCustomHeight);
			int DPI = settings.ReadInt32("/LastUsedData/SnapshotPicture/DPI", SnapshotPictureForm.DefaultDPI_CustomSize);
			var showSizeInPixels = settings.ReadBoolean("/LastUsedData/SnapshotPicture/ShowSizeInPixels", true);
			bool useOriginalImageSize;
			string saveFilePath; // set by dialog below
			using (var dialog = new SnapshotPictureForm())
			{
				dialog.SetupTranslation(registry.TryGetPrefered<ITranslator>());
				dialog.Title = defaultTitle;
				dialog.OriginalImageSizePx = gui.LayerMap_Renderer.RenderWindow.Rectangle.Size;
				dialog.CustomImageSizePx = new Size(widthInPixels, heightInPixels);
				dialog.CustomDPI = DPI;
				dialog.IsCustomImageSize = settings.ReadBoolean("/LastUsedData/SnapshotPicture/CustomSize", true);
				dialog.MeasurementSystem = unitsService.MeasurementSystem;
				dialog.ShowCustomSizeInPixels = showSizeInPixels;
				dialog.ProjectFilePath = ProjectController.CurrentProjectContent?.TryGetPhysicalFilePath();
				if (dialog.ShowDialog(gui.FindForm()) == DialogResult.Cancel)
					return;
				defaultTitle = dialog.Title;
				(widthInPixels, heightInPixels, DPI) = dialog.FinalImageDimensions;
				useOriginalImageSize = !dialog.IsCustomImageSize;
				saveFilePath = dialog.SaveFilePath;
				// Remember the inputted size selection, so they dont have to set it every time.
				settings.Write("/LastUsedData/SnapshotPicture/ShowSizeInPixels", dialog.ShowCustomSizeInPixels);
				settings.Write("/LastUsedData/SnapshotPicture/CustomSize", dialog.IsCustomImageSize);
				// Size and DPI are stored only for custom sizes, so choosing the original size
				// keeps the previous custom values.
				if (dialog.IsCustomImageSize)
				{
					settings.Write("/LastUsedData/SnapshotPicture/Width", widthInPixels);
					settings.Write("/LastUsedData/SnapshotPicture/Height", heightInPixels);
					settings.Write("/LastUsedData/SnapshotPicture/DPI", DPI);
				}
			}
			// grab our image
			if (!useOriginalImageSize)
			{
				try
				{
					// The custom-size path renders the stage into a framebuffer of the chosen
					// size, with the camera aspect ratio matched to it (1920 × 1080 gives 1.778),
					// and then copies the buffer.
					using (var framebuffer = new FrameBufferObject(widthInPixels, heightInPixels))
					{
						var renderWindow = gui.StageRenderer.RenderTarget.GetWindow(new System.Drawing.Rectangle(0, 0, widthInPixels, heightInPixels));
						// A render window must be active for rendering to happen.
						renderWindow.Activate(true);
						stage.RenderWindow = renderWindow;
						// need to reset the aspect ratio
						gui.StageRenderer.Stage.Camera.AspectRatio = (double)widthInPixels / heightInPixels;
						// A render must be performed to show changes to the buffer.
						gui.StageRenderer.Stage.Render();
						// copy final image
						var img = framebuffer.CopyBuffer(null);

						if (!string.IsNullOrEmpty(saveFilePath))
							SnapshotPictureForm.SaveAndDisposeImage_WithGeneratedExif(ref img, saveFilePath, DPI, ProjectController.CurrentProjectContent);
						else
							container.AddAndDisposeImage_NoExifCheck(ref img, defaultTitle, DPI);
					}
					// After the off-screen pass, the camera aspect ratio and the stage's render
					// window are restored to the on-screen renderer.
					gui.StageRenderer.Stage.Camera.AspectRatio = gui.StageRenderer.GetAspectRatio();
					stage.RenderWindow = gui.StageRenderer.RenderWindow;
					// A render window must be active for rendering to happen.
					gui.StageRenderer.RenderWindow.Activate(true);
				}
				catch (Exception ex)
				{
					// Any failure in the off-screen render turns this into an original-size export
					// below, after telling the user.
					Log.FLog.Warn("OpenGl Framebuffer Object EXT failed. Falling back to glReadPixel().", ex);
					MessageBox.Show(gui.ParentForm, "Custom sized off-screen rendering failed. Falling back to screen-sized picture.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
					useOriginalImageSize = true;  // downgrade to original size
				}
			}
			// this may be still the fallback case.
			if (useOriginalImageSize)
			{
				// copy to bitmap
				var image = new Bitmap(
					gui.StageRenderer.RenderWindow.Rectangle.Width - 2,
					gui.StageRenderer.RenderWindow.Rectangle.Height - 2,
					PixelFormat.Format32bppArgb);
				// The original-size path copies the on-screen render target into a 32-bit ARGB
				// bitmap.
				gui.StageRenderer.RenderTarget.CopyBuffer(Point.Empty, image);
				// display our image
				if (!string.IsNullOrEmpty(saveFilePath))
					SnapshotPictureForm.SaveAndDisposeImage_WithGeneratedExif(ref image, saveFilePath, DPI, ProjectController.CurrentProjectContent);
				else
					container.AddAndDisposeImage_NoExifCheck(ref image, defaultTitle, DPI);
			}
		}

		//
		// Image Editor
		//

		private void ImageContainer_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Keeps pictureBoxAlgorithms in step with the image container and persists the result.
			switch (e.Action)
			{
				// New images get an empty algorithm collection unless they already have one, for
				// example from LoadSettings.
				case NotifyCollectionChangedAction.Add:
					foreach (ImageContainerContent.ImageInfo info in e.NewItems)
						if (!pictureBoxAlgorithms.ContainsKey(info))
							pictureBoxAlgorithms.Add(info, new PictureBoxAlgorithmCollection(registry.GetPrefered<IUnitsService>()));
					goto case NotifyCollectionChangedAction.Remove;
				case NotifyCollectionChangedAction.Replace:
					// A replaced image keeps its algorithms: the collection moves from the old key
					// to the new key at the same position.
					for (int i = 0; i < e.NewItems.Count; ++i)
					{
						var p = pictureBoxAlgorithms[(ImageContainerContent.ImageInfo)e.OldItems[i]];
						pictureBoxAlgorithms.Remove((ImageContainerContent.ImageInfo)e.OldItems[i]);
						pictureBoxAlgorithms[(ImageContainerContent.ImageInfo)e.NewItems[i]] = p;
					}
					goto case NotifyCollectionChangedAction.Remove;
				case NotifyCollectionChangedAction.Remove:
				// Every handled change ends by stopping any drawing in progress and saving the
				// settings.
				case NotifyCollectionChangedAction.Reset:
					// save
					StopGuiDrawing();
					SaveSettings();
					break;
				// Any other action, such as Move, is rejected with an exception.
				default:
					throw CallInfo.DecorateException(
					new NotImplementedException(string.Format("Change '{0}' not supported.", e.Action)));
			}
		}

		/// <summary>
		/// Pairs each image, in container order, with its collection. The dictionary lookup expects
		/// every image to have an entry, which the Add handling provides.
		/// </summary>
		private IEnumerable<KeyValuePair<ImageContainerContent.ImageInfo, PictureBoxAlgorithmCollection>> PictureBoxAlgorithms
		{
			get { return image_container_content.Images.Select(i => new KeyValuePair<ImageContainerContent.ImageInfo, PictureBoxAlgorithmCollection>(i, pictureBoxAlgorithms[i])); }
		}

		private void ImageContainerEditor_SelectedIndicesChanged(object sender, EventArgs e)
		{
			UpdateImageEditorControls();
		}

		private IImageContainerContentEditor image_container_editor;

		private System.Collections.Generic.Dictionary<ImageContainerContent.ImageInfo, PictureBoxAlgorithmCollection> pictureBoxAlgorithms;

		/// <summary>
		/// Returns null when the first selected index lies outside the image list.
		/// </summary>
		private ImageContainerContent.ImageInfo SelectedImageContainerImageInfo
		{
			get
			{
				int selected = image_container_editor.SelectedIndices[0];
				return 0 <= selected && selected < image_container_content.Images.Count ?
					image_container_content.Images[selected] : null;
			}
		}

		/// <summary>
		/// An editor selection takes priority over selectedIndex. The explicit index is used only
		/// when the editor reports no selection, as after ReloadImages. If no image can be loaded,
		/// the editor is cleared and the algorithm buttons are disabled.
		/// </summary>
		private void UpdateImageEditorControls(int? selectedIndex = null)
		{
			// default: not selected - clear
			if (image_container_editor.SelectedIndices.Count != 0 || selectedIndex != null)
			{
				var idx = image_container_editor.SelectedIndices.Count > 0 ? image_container_editor.SelectedIndices[0] : selectedIndex.Value;
				// fix current information
				selected_image = image_container_content.Images[idx];
				Image image = image_container_content.GetImage(idx);
				if (image != null)
				{
					// set editor
					var algorithms = pictureBoxAlgorithms[selected_image];
					gui.SetSelectedImage(image, algorithms);
					gui.SetAllAlgorithmButtonsEnabled(true);
					return;
				}
			}
			// unselected
			selected_image = null;
			// no image or not found
			gui.ClearSelectedImage();
			gui.SetAllAlgorithmButtonsEnabled(false);
			gui.SetImageContainerGroupBoxEnabled(true);
		}

		private void SelectFirstDrawnImage()
		{
			// An image counts as drawn when its file exists and its collection holds at least one
			// algorithm.
			bool IsImageDrawn(int imageIndex)
			{
				var imgInfo = image_container_content.Images[imageIndex];
				return imgInfo.FileExists()
					&& pictureBoxAlgorithms.ContainsKey(imgInfo)
					&& pictureBoxAlgorithms[imgInfo]?.Count > 0;
			}

			if (image_container_content?.Images == null || pictureBoxAlgorithms == null)
				return;

			for (int i = 0; i < image_container_content.Images.Count; i++)
			{
				if (IsImageDrawn(i))
				{
					image_container_editor.SelectedIndices.Clear();
					image_container_editor.SelectedIndices.Add(i);
					UpdateImageEditorControls(i);
					return;
				}
			}
		}

		/// <summary>
		/// Rotates the selected image file by 90 degrees in place. It then discards the cached
		/// copy, reloads the editor, reselects the image and saves the settings.
		/// </summary>
		private void RotateCurrentImage(bool clockwise)
		{
			if (IsDisposed)
				return;

			int idx = -1;
			if (image_container_editor.SelectedIndices?.Count > 0)
			{
				idx = image_container_editor.SelectedIndices[0];
			}

			if (idx is var _ and < 0)
				return;

			var img = SelectedImageContainerImageInfo;
			if (File.Exists(img?.FilePath) is false)
				return;

			// The file stays locked while it is read and, for JPEG, rewritten through the same
			// handle.
			using (var rwHandle = FileLocker.Lock(img.FilePath, FileMode.Open))
			{
				var exifData = Array.Empty<ExifLibrary.ExifProperty>();
				using (var readStream = rwHandle.SimulateOpen(true, SeekOrigin.Begin))
				{
					exifData = ImageContainerContent.LoadExifTagsFrom(readStream, false);

					bool isJpeg;
					Bitmap rotated;
					using (var imageStream = rwHandle.SimulateOpen(true, SeekOrigin.Begin))
					using (var originalImg = Image.FromStream(imageStream))
					{
						// The format is read before the source image is disposed, since only the
						// rotated copy survives this block.
						isJpeg = originalImg.RawFormat.Guid == ImageFormat.Jpeg.Guid;
						rotated = CreateRotatedImage(originalImg, clockwise);
					}

					using (var rotatedImg = rotated)
					{
						// JPEG is re-encoded with the EXIF tags read above. Other formats are
						// saved through Bitmap.Save to the file path after the handle is released.
						if (isJpeg)
						{
							// save to memory stream so we dont need to release the FileLocker (the original jpeg file)
							using var stream = rwHandle.SimulateCreate();
							ImageContainerContent.SaveJpeg(
								rotatedImg,
								stream,
								90L,
								exifData,
								true);
						}
						else
						{
							// PNG or other image type supports lossless saving.
							rwHandle.Dispose();
							rotatedImg.Save(img.FilePath);
						}
					}
				}
			}

			// The cached copy is discarded so the reload reads the rotated file.
			image_container_content.DiscardCache(img);
			image_container_editor.ReloadImages();
			// We have to manually set the index that we just rotated (since it gets deselected)
			image_container_editor.SelectedIndices.Add(idx);
			UpdateImageEditorControls(idx);
			SaveSettings();
		}

		/// <summary>
		/// Created a flipped (rotated) version of the original.
		/// </summary>
		/// <param name="sourceImage">The image to rotate.</param>
		/// <param name="clockwise">
		///   <para><see langword="true"/> to flip the image clockwise (to the right).</para>
		///   <para><see langword="false"/>, to flip the image anti-clockwise (to the left).</para>
		/// </param>
		/// <returns>A new <see cref="Bitmap"/> object, rotated.</returns>
		private static Bitmap CreateRotatedImage(Image sourceImage, bool clockwise)
		{
			// "Widths" and "Heights" are swapped due to rotating image.
			var rotatedImg = new Bitmap(sourceImage.Height, sourceImage.Width, sourceImage.PixelFormat);

			// Set the image resolution
			rotatedImg.SetResolution(sourceImage.VerticalResolution, sourceImage.HorizontalResolution);

			// Resolutions are swapped to match the swapped axes. For example, a 400 × 300 source
			// gives a 300 × 400 target: the origin moves to (150, 200), turns 90 degrees, then
			// shifts by (−200, −150), so drawing at (0, 0) centres the source on the target.
			using var g = Graphics.FromImage(rotatedImg);
			// Set the rotation point to the center in the matrix
			g.TranslateTransform(rotatedImg.Width / 2f, rotatedImg.Height / 2f);
			// Rotate
			g.RotateTransform(clockwise ? 90 : -90);
			// Restore rotation point in the matrix
			g.TranslateTransform(-sourceImage.Width / 2f, -sourceImage.Height / 2f);
			// Redraw the image on the new matrix (Result is a flipped image)
			g.DrawImage(sourceImage, 0, 0);

			return rotatedImg;
		}

		#endregion Gui

		#region Localization

		private void GuiLanguageChanged(object sender, EventArgs e)
		{
			if (IsDisposed || gui == null || gui.IsDisposed)
			{
				translator.LanguageChanged -= GuiLanguageChanged;
				return;
			}

			UpdateLayerLists();
			UpdateCustomVelocityLimitsWarningLabel();
		}

		#endregion Localization

		#region Algorithm

		/// <summary>
		/// Empties the collection in place. The image keeps its dictionary entry, so
		/// PictureBoxAlgorithms still finds it.
		/// </summary>
		private void RemoveAlgorithmsFromImage(ImageContainerContent.ImageInfo img)
		{
			if (pictureBoxAlgorithms.ContainsKey(img))
			{
				var algs = pictureBoxAlgorithms[img];
				algs.Clear();
			}
		}

		/// <summary>
		/// True when at least one layer has valid reference velocity content whose custom-limits
		/// flag is valid and true. A null tree or layer list gives false.
		/// </summary>
		private void UpdateCustomVelocityLimitsWarningLabel()
		{
			bool isAnyCustomVelocityEnabled = tree_cnt?.Layers
				?.Any(layer => layer?.ReferenceVelocityContent?.IsValid == true
					&& layer.ReferenceVelocityContent.Value?.UsesCustomVelocityLimits?.IsValid == true
					&& layer.ReferenceVelocityContent.Value.UsesCustomVelocityLimits.Value == true)
				?? false;
			gui?.SetCustomVelocityLimitsWarning(isAnyCustomVelocityEnabled);
		}

		#endregion Algorithm

		#region Settings

		/// <summary>
		/// Keys in the setting tree. EvaluationPanel holds an ImageEditor array whose entries pair
		/// an Image index with its Algorithms.
		/// </summary>
		private static string c_sEvaluationPanel = "EvaluationPanel";
		private static string c_sImageEditor = "ImageEditor";
		private static string c_sImage = "Image";
		private static string c_sAlgorithms = "Algorithms";

		private ITranslator translator;

		/// <summary>
		/// The image shown in the editor, or null. Its title names editor exports.
		/// </summary>
		private ImageContainerContent.ImageInfo selected_image;

		/// <summary>
		///  True while we are inside LoadSettings().
		///  </summary>
		private bool bLoadingSettings;

		/// <summary>
		/// Restores algorithm collections from the setting tree. bLoadingSettings stays set
		/// throughout, so SaveSettings does nothing meanwhile.
		/// </summary>
		private void LoadSettings()
		{
			bLoadingSettings = true;
			SettingObject obj = tree_dynamic_properties.SettingTree.Value.GetOrSetObject(c_sEvaluationPanel);
			#region DEPRECATED

			// A leftover SelectedTabIndex key is removed from the stored settings.
			if (obj.ContainsKey("SelectedTabIndex"))
				obj.Remove("SelectedTabIndex");

			#endregion DEPRECATED

			if (obj.ContainsKey(c_sImageEditor))
			{
				var editor = obj.GetArrayOfObjects(c_sImageEditor);
				// The dictionary is cleared only when stored editor data exists.
				pictureBoxAlgorithms.Clear();
				foreach (var editorImg in editor)
				{
					if (editorImg.ContainsKey(c_sImage) && editorImg.ContainsKey(c_sAlgorithms))
					{
						var img = editorImg.GetValue(c_sImage);
						var algorithms = editorImg.GetArrayOfObjects(c_sAlgorithms);
						// Images are identified by their position in the container. Entries
						// pointing outside the current list are dropped.
						int indexInImageContainer = img.ReadInt32();
						if (0 <= indexInImageContainer && indexInImageContainer < image_container_content.Images.Count)
						{
							var imageInfo = image_container_content.Images[indexInImageContainer];
							var collection = new PictureBoxAlgorithmCollection(registry.GetPrefered<IUnitsService>());
							collection.SerializedState = algorithms;
							pictureBoxAlgorithms.Add(imageInfo, collection);
						}
					}
				}
			}
			bLoadingSettings = false;
		}

		/// <summary>
		/// Stops the panel's current algorithm only when its handle exists and it is not disposed,
		/// so it does nothing during setup before a handle is created.
		/// </summary>
		private void StopGuiDrawing()
		{
			if (gui != null && gui.IsHandleCreated && !gui.IsDisposed)
			{
				// make sure gui is not drawing anything
				gui.StopCurrentAlgorithm(false);
			}
		}

		/// <summary>
		/// Writes every image's algorithms back to the setting tree, stopping any drawing first.
		/// </summary>
		private void SaveSettings()
		{
			if (!bLoadingSettings)
			{
				StopGuiDrawing();

				// The ImageEditor array is rebuilt from scratch on each save, with one entry per
				// image in container order.
				var obj = tree_dynamic_properties.SettingTree.Value.GetOrSetObject(c_sEvaluationPanel);
				// clear old
				if (obj.ContainsKey(c_sImageEditor))
					obj.Remove(c_sImageEditor);

				var editor = obj.AddArrayOfObjects(c_sImageEditor);
				foreach (var pair in PictureBoxAlgorithms)
				{
					// <Image> and <Algorithms>
					var childEditor = editor.Add();
					// The position is taken through the Utils IReadOnlyList interface of the
					// images collection. LoadSettings reads the same index back.
					int indexInImageContainer = ((Zennorio.ArborSonic3D.Utils.Collections.IReadOnlyList<ImageContainerContent.ImageInfo>)image_container_content.Images).IndexOf(pair.Key);
					// <Image>
					var img = childEditor.AddValue(c_sImage);
					img.Write(indexInImageContainer);
					childEditor.SaveTo(c_sAlgorithms, pair.Value);
				}
				tree_dynamic_properties.FlagDataAsChanged();
			}
		}

		#endregion Settings

		#region Graphics

		// setup the visualization stage
		private void SetupStage()
		{
			// create static visual element collections
			area_cs = new ColorScheme()
				.AddPoint(View.Color.FromRGBA(0.0f, 0.0f, 1.0f, 0.5f), 0.5)
				.AddPoint(View.Color.FromRGBA(0.0f, 0.0f, 1.0f, 0.5f), 1.0);
			// The area map uses one translucent blue at 0.5 and at 1.0 over a 0–1 standardizer.
			// SetLayerView re-applies the same scheme and standardizer.
			area_std = new Model.VelocityStandardizer(0, 1);

			var font_registry = registry.GetOne<IFontRegistry>();

			// setup our stage
			stage = new StaticalStage();
			// Label fonts cover the characters from space through 'ÿ', while the compass angle
			// font covers only digits, the degree sign and minus. NullRasterFont is used when a
			// font cannot be obtained.
			stage.SensorLabelFont = font_registry.TryGetRasterFont(new FontSpecification(new CharacterSet().Add(' ', 'ÿ'), "Arial", 15, System.Drawing.FontStyle.Bold), NullRasterFont.Instance);
			stage.UnitsService = registry.GetOne<IUnitsService>();
			stage.LengthUnitGroup = Model.Units.Length.CentimetreInchGroup.Default;
			stage.CalibrationLabelFont = font_registry.TryGetRasterFont(new FontSpecification(new CharacterSet().Add(' ', 'ÿ'), "Tahoma", 10), NullRasterFont.Instance);
			stage.CompassStageSet.NorthLabel.Font = font_registry.TryGetRasterFont(new FontSpecification(new CharacterSet().Add(' ', 'ÿ'), "Arial", 12, System.Drawing.FontStyle.Bold), NullRasterFont.Instance);
			stage.CompassStageSet.AngleLabelFont = font_registry.TryGetRasterFont(new FontSpecification(new CharacterSet().Add('1', '9').Add('0').Add('°').Add('-'), "Arial", 10), NullRasterFont.Instance);
			stage.ColorScheme = area_cs;
			stage.ValueStandardizer = area_std;
			// cannot be null for this line
			gui.LayerMap_Renderer.Stage = stage;
		}

		/// <summary>
		/// Shows the selected layer's values, or NaN in every readout when no single layer in range
		/// is selected. Tree controls are suspended during the update and resumed in finally even
		/// if a read throws.
		/// </summary>
		private void UpdateView()
		{
			int? selected_index = gui.StaticalLayerList.SelectedIndices.Count == 1 ? gui.StaticalLayerList.SelectedIndices[0] : (int?)null;

			gui.SuspendAndHideTreeControls();
			try
			{
				if (selected_index != null && 0 <= selected_index && selected_index < tree_cnt.Layers.Count)
				{
					var layer = tree_cnt.Layers[(int)selected_index];
					// only update if we got valid data
					if (layer.AreaMapContent.Value.IsValid)
					{
						gui.MInNewtonMetres = layer.StaticalContent.Value.Moment.Value;
						// Example: a decayed area of 0.02 out of a total of 0.1 gives 20, and 1 −
						// √0.2 ≈ 0.553 for the average wall thickness.
						gui.DecayedAreaRatio = layer.AreaMapContent.Value.DecayedArea.Value / layer.AreaMapContent.Value.TotalArea.Value * 100;
						// Total G force divided by 9.81. For example, 981 gives 100.
						gui.WeightAboveLayerInKilograms = layer.GForceForLayerContent.Value.TotalGForce.Value / 9.81;
						gui.AvgWallThickness = 1 - Math.Sqrt(layer.AreaMapContent.Value.DecayedArea.Value / layer.AreaMapContent.Value.TotalArea.Value);

						if (layer.StaticalContent.Value.IsValid)
						{
							// Checks whether the current layer has user-defined velocity limits set.
							var layerReferenceVelocityContent = layer.ReferenceVelocityContent.IsValid ? layer.ReferenceVelocityContent.Value : null;
							if (DebugAppSettings.UnlockVelocityLimits.Value && layerReferenceVelocityContent?.UsesCustomVelocityLimits?.Value == true)
							{
								// Shows the unsafe velocity band.
								gui.LayerSafetyFactor = double.NaN;
							}
							else
							{
								// Yield strength in MPa is scaled to the unit of the max stress
								// and expressed as a percentage. For example, 20 MPa against a max
								// stress of 10,000,000 gives 200.
								gui.LayerSafetyFactor = 100 * tree_cnt.YieldStrength.Value * 1e6 / layer.StressContent.Value.MaxStressValue.Value;
							}

							gui.MaxStressInMPa = layer.StressContent.Value.MaxStressValue.Value * 1e-6;
						}
						else
						{
							gui.LayerSafetyFactor = double.NaN;
							gui.MaxStressInMPa = double.NaN;
						}
					}
					else
					{
						gui.MInNewtonMetres = double.NaN;
						gui.AvgWallThickness = double.NaN;
						gui.DecayedAreaRatio = double.NaN;
						gui.WeightAboveLayerInKilograms = double.NaN;
						gui.LayerSafetyFactor = double.NaN;
						gui.MaxStressInMPa = double.NaN;
					}
					SetLayerView(tree_cnt.Layers[(int)selected_index]);
				}
				else
				{
					gui.MInNewtonMetres = double.NaN;
					gui.AvgWallThickness = double.NaN;
					gui.DecayedAreaRatio = double.NaN;
					gui.WeightAboveLayerInKilograms = double.NaN;
					gui.LayerSafetyFactor = double.NaN;
					gui.MaxStressInMPa = double.NaN;
					SetLayerView(null);
				}
			}
			finally
			{
				gui.ResumeAndShowTreeControls(false);
			}
		}

		/// <summary>
		/// Clears the map and the stress graph first, so a null layer or an invalid area map leaves
		/// an empty stage.
		/// </summary>
		private void SetLayerView(LayerContent layer)
		{
			stage.Map = null;
			stage.StressGraphVisible = false;

			if (layer == null || layer.AreaMapContent.Value == null || !layer.AreaMapContent.Value.IsValid)
				return;

			// for center of gravity label
			stage.MaxRadius = layer.SpatialContent.Value.MaxRadius.Value;
			stage.PlaneCoordinates = layer.SpatialContent.Value.PlaneCoordinates.Value;
			stage.Map2PlaneScale = MatrixExtensions.ScaleFromTransformation(layer.VelocityMapContent.Value.Map2PlaneHomography.Value);

			// show the area map up to user-adjustable decay
			stage.Map = layer.AreaMapContent.Value.AreaMap.Value;
			stage.ValueStandardizer = area_std;
			stage.ColorScheme = area_cs;

			// show the radial stress plot if we have valid alogrithm results
			if (layer.StaticalContent.Value.IsValid)
			{
				// The stress graph appears only when the statical content is valid.
				stage.MaxStressDir = layer.StressContent.Value.MaxStressValueAngle.Value;
				stage.MaxStressValue = layer.StressContent.Value.MaxStressValue.Value;
				stage.StressValues = layer.StressContent.Value.StressValues.Value;
				stage.StressGraphVisible = true;
			}
			stage.CompassStageSet.SetGrabberAngle(layer.SpatialContent.Value.AngleToNorth.Value);
		}

		private StaticalStage stage;

		private ColorScheme area_cs;

		private Model.VelocityStandardizer area_std;

		#endregion Graphics

		#region Hacks

		// This only exists to implement IItemSelector

		private int selected_item_busy;

		/// <summary>
		/// Raised only for user-driven selection changes; see the layer list handler in SetupGui.
		/// </summary>
		public event EventHandler ItemSelectionChanged;

		private void OnItemSelectionChanged()
		{
			if (ItemSelectionChanged != null)
				ItemSelectionChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Returns Layer only when layers exist and exactly one row is selected.
		/// </summary>
		public SelectedItemType SelectedItemType
		{
			get
			{
				if (tree_cnt.Layers.Count > 0 && gui.StaticalLayerList.SelectedIndices.Count == 1)
				{
					return SelectedItemType.Layer;
				}
				return SelectedItemType.None;
			}
		}

		/// <summary>
		/// Selects row 0 when layers exist. selected_item_busy stops the list handler from raising
		/// ItemSelectionChanged for this change.
		/// </summary>
		public void SelectMultilayer()
		{
			if (gui == null || gui.IsDisposed)
				return;

			++selected_item_busy;

			if (tree_cnt.Layers.Count > 0)
			{
				gui.StaticalLayerList.BeginUpdate();
				if (gui.StaticalLayerList.SelectedIndices.Count != 0)
					gui.StaticalLayerList.SelectedIndices.Clear();
				gui.StaticalLayerList.SelectedIndices.Add(0);
				gui.StaticalLayerList.EndUpdate();
			}
			--selected_item_busy;
		}

		/// <summary>
		/// An out-of-range index selects row 0 instead, and an empty list leaves nothing selected.
		/// </summary>
		public void SelectLayer(int index)
		{
			if (gui == null || gui.IsDisposed)
				return;

			++selected_item_busy;
			gui.StaticalLayerList.BeginUpdate();
			if (gui.StaticalLayerList.SelectedIndices.Count != 0)
				gui.StaticalLayerList.SelectedIndices.Clear();

			if (gui.StaticalLayerList.Items.Count > 0)
			{
				if (index >= 0 && index < gui.StaticalLayerList.Items.Count)
					gui.StaticalLayerList.SelectedIndices.Add(index);
				else
					gui.StaticalLayerList.SelectedIndices.Add(0);
			}

			gui.StaticalLayerList.EndUpdate();
			--selected_item_busy;
		}

		/// <summary>
		/// Returns −1 when there are no layers or when not exactly one row is selected.
		/// </summary>
		public int SelectedLayerIndex
		{
			get
			{
				if (tree_cnt.Layers.Count > 0 && gui.StaticalLayerList.SelectedIndices.Count == 1)
				{
					return gui.StaticalLayerList.SelectedIndices[0];
				}
				return -1;
			}
		}

		#endregion Hacks
	}
}
