/*
 * Collects the settings for a snapshot image: a title, and either the current screen size at 96
 * dpi or a custom width, height and dpi shown in pixels, inches or centimetres. It can also
 * collect a JPEG file path, and static helpers write a bitmap to such a file with EXIF metadata.
 * The event handlers share CustomImageSizePx, CustomDPI and ShowCustomSizeInPixels. While one
 * handler rewrites another numeric control, it detaches that control's ValueChanged handler so the
 * rewrite is not treated as a new user edit. Load has to run InitSaveFileDialog before it hooks
 * the unit combo box event.
 */
#pragma warning disable IDE1006
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Windows.Forms;
using ExifLibrary;
using Zennorio.ArborSonic3D.Utils.IO;
using Zennorio.ArborSonic3D.Utils.Validation;
using Zennorio.Content;
using Zennorio.F3DModel;
using Zennorio.Log;
using Zennorio.Model.Units;
using Zennorio.OldCommon.Translation;
using Zennorio.Utils;
using Zennorio.WinForms.Utils;
using Math = System.Math;

namespace Zennorio.Gui
{
	public partial class SnapshotPictureForm : Form, ITranslatable
	{
		// Custom images default to a fixed size of 2500x2000 at 300dpi.

		public const int DefaultDPI_OriginalSize = 96;
		public const int DefaultDPI_CustomSize = 300;
		/// <summary>
		/// With the default 5:4 ratio, 2500 / 1.25 gives exactly DefaultCustomHeight, so these
		/// defaults agree with the fixed aspect ratio.
		/// </summary>
		public const int DefaultCustomWidth = 2500;
		public const int DefaultCustomHeight = 2000;
		public const bool DefaultUseCustomSize = true;
		/// <summary>
		/// This is width divided by height. Height is derived as width / ratio and width as height
		/// * ratio.
		/// </summary>
		private const float DefaultAspectRatio = 5 / 4f; // 1.25f
		private const string UNIT_PX = "px";
		private const string UNIT_IN = "in";
		private const string UNIT_CM = "cm";

		/// <summary>
		/// Static, so every instance shares the last translator set. The static save helper reads
		/// it for its error dialog title.
		/// </summary>
		private static ITranslator translator = null;

		/// <summary>
		/// Holds entries from the "Common" catalog, used only for the Cancel button text.
		/// </summary>
		EntryGroup common_entries;
		EntryGroup entries;

		private System.ComponentModel.IContainer components = null;

		public SnapshotPictureForm()
		{
			this.InitializeComponent();

			this.IsFixedAspectRatio = true;
			this.FixedAspectRatio = DefaultAspectRatio;

			this.CanClickOK = true;

			this.unitSelectionComboBox.Items.Clear();
			this.unitSelectionComboBox.Items.Add(UNIT_PX);
			this.unitSelectionComboBox.Items.Add(UNIT_CM);
			this.unitSelectionComboBox.SelectedIndex = 0;

			// In pixel mode any value passes this check. In inch or cm mode the value is converted
			// to pixels and checked against the control's pixel Minimum and Maximum. For example,
			// 10 in at 300 dpi gives 3000 px, which is within 1..12500.
			this.Width_Numeric.ValueValidator = (decimal rawValue) =>
			{
				if (this.CurrentSizeUnitsIsPixels)
				{
					return true;
				}
				else
				{
					decimal valuePx = ConvertToPx(rawValue);
					return this.Width_Numeric.Maximum >= valuePx && this.Width_Numeric.Minimum <= valuePx;
				}
			};

			// Same check as for width, using the height control's pixel range, which the designer
			// sets to 1..10000.
			this.Height_Numeric.ValueValidator = (decimal rawValue) =>
			{
				if (this.CurrentSizeUnitsIsPixels)
				{
					return true;
				}
				else
				{
					decimal valuePx = ConvertToPx(rawValue);
					return this.Height_Numeric.Maximum >= valuePx && this.Height_Numeric.Minimum <= valuePx;
				}
			};
		}

		/// <summary>
		/// Exceptions are reported through ArborSonic3DErrorReport instead of escaping the Load
		/// event.
		/// </summary>
		private void SnapshotPictureForm_Load(object sender, System.EventArgs e)
		{
			try
			{
				this.InitSaveFileDialog();

				// Set units, useful only when opening SnapshotPictureForm
				this.unitSelectionComboBox.Items[1] = (this.MeasurementSystem == MeasurementSystem.American) ? UNIT_IN : UNIT_CM;

				// The unit selection combo box is added only after InitSaveFileDialog
				// since it triggers a routine that relies on initialized values
				this.unitSelectionComboBox.SelectedIndexChanged += this.UnitSelectionComboBox_SelectedIndexChanged;

				// Brings the control states and values in line with the radio button and unit
				// choice before the form is shown.
				this.OnRadioButtonOrUnitsComboBoxChanged();
				this.UpdatePrintSize();
			}
			catch (Exception ex)
			{
				ArborSonic3DErrorReport.HandleAsync(ex, false, this, false);
			}
		}

		// ITranslatable
		public void SetupTranslation(ITranslator transl)
		{
			// Must be called before the form is displayed so the entry groups exist. The
			// translator is kept statically for SaveAndDisposeImage_WithGeneratedExif.
			Ensure.IsNotNull(transl, nameof(transl));

			translator = transl;

			this.entries = new EntryGroup(translator.GetCatalog("SnapshotPictureForm"));
			this.entries.Add(new ControlEntry(this, "Form_Title"));
			this.entries.Add(new ControlEntry(this.Title_Label));
			this.entries.Add(new ControlEntry(this.Size_Label));
			this.entries.Add(new ControlEntry(this.CurrentSize_RadioButton));
			this.entries.Add(new ControlEntry(this.CustomSize_RadioButton));
			// The Snapshot button reuses the form title key, so it shows the same text as the
			// window caption.
			this.entries.Add(new ControlEntry(this.Snapshot_Button, "Form_Title"));
			this.entries.Add(new ControlEntry(this.Save_Button));

			this.common_entries = new EntryGroup(translator.GetCatalog("Common"));
			this.common_entries.Add(new ControlEntry(this.Cancel_Button, "Cancel"));
		}

		/// <summary>
		/// Safe to call more than once: each group is cleared only if present, then dropped.
		/// </summary>
		public void TeardownTranslation()
		{
			if (this.entries != null)
			{
				this.entries.Clear();
				this.entries = null;
			}
			if (this.common_entries != null)
			{
				this.common_entries.Clear();
				this.common_entries = null;
			}
		}

		public bool IsCustomImageSize
		{
			get
			{
				return this.CustomSize_RadioButton.Checked;
			}
			set
			{
				this.CustomSize_RadioButton.Checked = value;
			}
		}

		public bool IsFixedAspectRatio { get; set; }

		public float FixedAspectRatio { get; set; }

		public Size OriginalImageSizePx { get; set; }
		public Size CustomImageSizePx { get; set; }
		public int CustomDPI { get; set; }

		/// <summary>
		/// Custom mode with a fixed ratio ignores the stored height and derives it. For example,
		/// width 2500 / 1.25 rounds to height 2000 at CustomDPI. Current-size mode returns
		/// OriginalImageSizePx at 96 dpi.
		/// </summary>
		public (int width, int height, int dpi) FinalImageDimensions
		{
			get
			{
				if (this.IsCustomImageSize)
				{
					return
						(
							this.CustomImageSizePx.Width,
							this.IsFixedAspectRatio ? (int)Math.Round(this.CustomImageSizePx.Width / this.FixedAspectRatio) : this.CustomImageSizePx.Height,
							this.CustomDPI
						);
				}
				else
				{
					return
						(
							this.OriginalImageSizePx.Width,
							this.OriginalImageSizePx.Height,
							DefaultDPI_OriginalSize
						);
				}
			}
		}

		public string Title
		{
			get
			{
				return this.Title_TextBox.Text;
			}
			set
			{
				this.Title_TextBox.Text = value;
			}
		}

		public MeasurementSystem MeasurementSystem { get; set; }

		/// <summary>
		/// Current-size mode is always shown in pixels. Custom mode is shown in pixels only when
		/// the user picked "px".
		/// </summary>
		private bool CurrentSizeUnitsIsPixels => !this.IsCustomImageSize || this.ShowCustomSizeInPixels;

		/// <summary>
		/// Index 0 is "px" and index 1 is "in" or "cm", matching the item order set in the
		/// constructor and in Load.
		/// </summary>
		private bool UnitsComboBoxIndicatesPixels
		{
			get
			{
				return this.unitSelectionComboBox.SelectedIndex == 0;
			}
			set
			{
				this.unitSelectionComboBox.SelectedIndex = value ? 0 : 1;
			}
		}

		/// <summary>
		/// Remembers the custom-mode unit choice, so switching to current size and back restores
		/// it.
		/// </summary>
		public bool ShowCustomSizeInPixels { get; set; } = false;

		static readonly decimal OneInchInCentimeters = 2.54m;

		/// <summary>
		/// Converts the final pixel size to print size through the dpi. For example, 2500x2000 at
		/// 300 dpi gives 8.333x6.667 in, or 21.17x16.93 cm.
		/// </summary>
		private (decimal width, decimal height, string unit) CurrentImageSizeInUnits
		{
			get
			{
				var finalDim = this.FinalImageDimensions;

				decimal widthInches = (decimal)finalDim.width / (decimal)finalDim.dpi;
				decimal heightInches = (decimal)finalDim.height / (decimal)finalDim.dpi;

				decimal widthCentimeters = widthInches * OneInchInCentimeters;
				decimal heightCentimeters = heightInches * OneInchInCentimeters;

				if (this.MeasurementSystem == MeasurementSystem.American)
				{
					return (widthInches, heightInches, UNIT_IN);
				}
				else
				{
					return (widthCentimeters, heightCentimeters, UNIT_CM);
				}
			}
		}

		/// <summary>
		/// The reverse of ConvertToPx, using the final dpi. For example, 1181 px at 300 dpi gives
		/// 3.937 in, or 10.0 cm.
		/// </summary>
		private decimal ConvertToUnits(decimal px)
		{
			if (this.CurrentSizeUnitsIsPixels)
			{
				return px;
			}
			else
			{
				decimal dpi = (decimal)this.FinalImageDimensions.dpi;

				decimal valueInches = px / dpi;

				if (this.MeasurementSystem == MeasurementSystem.American)
				{
					return valueInches;
				}
				else
				{
					return valueInches * OneInchInCentimeters;
				}
			}
		}

		/// <summary>
		/// Multiplies by dpi, and for metric also divides by 2.54. For example, 10 cm at 300 dpi
		/// gives 3000 / 2.54, about 1181.1 px. The result can be fractional, and callers truncate
		/// it.
		/// </summary>
		private decimal ConvertToPx(decimal numericUpDownValue)
		{
			if (this.CurrentSizeUnitsIsPixels)
			{
				return numericUpDownValue;
			}
			else
			{
				decimal dpi = (decimal)this.FinalImageDimensions.dpi;

				decimal valueInches = numericUpDownValue * dpi;

				if (this.MeasurementSystem == MeasurementSystem.American)
				{
					return valueInches;
				}
				else
				{
					return valueInches / OneInchInCentimeters;
				}
			}
		}

		/// <summary>
		/// Records the unit choice only in custom mode. In current-size mode the following refresh
		/// forces the combo back to "px".
		/// </summary>
		private void UnitSelectionComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// Keep custom size settings when switching between units in absolute size mode
				if (this.IsCustomImageSize)
				{
					this.ShowCustomSizeInPixels = this.UnitsComboBoxIndicatesPixels;
				}

				this.OnRadioButtonOrUnitsComboBoxChanged();
			}
			catch (Exception ex)
			{
				ArborSonic3DErrorReport.HandleAsync(ex, false, this, false);
			}
		}

		/// <summary>
		/// The getter reads only the Snapshot button. The setter keeps both buttons enabled or
		/// disabled together.
		/// </summary>
		private bool CanClickOK
		{
			get
			{
				return this.Snapshot_Button.Enabled;
			}
			set
			{
				this.Snapshot_Button.Enabled = value;
				this.Save_Button.Enabled = value;
			}
		}

		/// <summary>
		/// A null Value means a control currently holds no valid number. Both OK buttons then stay
		/// disabled.
		/// </summary>
		private bool AreNumericUpDownsValid
		{
			get
			{
				return this.Width_Numeric.Value.HasValue && this.Height_Numeric.Value.HasValue && this.Dpi_Numeric.Value.HasValue;
			}
		}

		/// <summary>
		/// Keeps a value inside the control's range. For example, 15000 written to the width
		/// control becomes 12500.
		/// </summary>
		private static void SetClampedValue(ZennorioNumericUpDown control, decimal value)
		{
			decimal clampedValue = Math.Max(control.Minimum, Math.Min(control.Maximum, value));
			control.Value = clampedValue;
		}

		private void CustomSize_RadioButton_CheckedChanged(object sender, EventArgs e)
		{
			try
			{
				this.OnRadioButtonOrUnitsComboBoxChanged();
			}
			catch (Exception ex)
			{
				ArborSonic3DErrorReport.HandleAsync(ex, false, this, false);
			}
		}

		/// <summary>
		/// Central refresh that runs after a mode, unit or dpi change. It toggles and hides
		/// controls, then rewrites all three numeric values from FinalImageDimensions with their
		/// ValueChanged handlers detached. The finally block reattaches the handlers even if a
		/// write throws. Pixel mode allows whole numbers only, and unit mode allows two decimals.
		/// </summary>
		private void OnRadioButtonOrUnitsComboBoxChanged()
		{
			var isCustomSize = this.IsCustomImageSize;

			this.Width_Numeric.Enabled = isCustomSize;
			this.Height_Numeric.Enabled = isCustomSize;
			this.pxLabel.Visible = !isCustomSize;
			this.unitSelectionComboBox.Enabled = isCustomSize;
			this.unitSelectionComboBox.Visible = isCustomSize;
			this.dpiTableLayoutPanel.Enabled = isCustomSize;
			// Once HideSizeControls has run, SizeControlsVisible stays false, so this refresh
			// never shows these again.
			this.dpiTableLayoutPanel.Visible = isCustomSize && this.SizeControlsVisible;
			this.printSizeLabel.Visible = isCustomSize && this.SizeControlsVisible;

			this.UnitsComboBoxIndicatesPixels = this.CurrentSizeUnitsIsPixels;

			try
			{
				this.Width_Numeric.ValueChanged -= this.Width_Numeric_ValueChanged;
				this.Height_Numeric.ValueChanged -= this.Height_Numeric_ValueChanged;
				this.Dpi_Numeric.ValueChanged -= this.Dpi_Numeric_ValueChanged;

				if (this.CurrentSizeUnitsIsPixels)
				{
					this.Width_Numeric.DefaultDecimalPlaces = 0;
					this.Width_Numeric.MaxDecimalPlaces = 0;
					this.Height_Numeric.DefaultDecimalPlaces = 0;
					this.Height_Numeric.MaxDecimalPlaces = 0;

					var finalDim = this.FinalImageDimensions;
					SetClampedValue(this.Width_Numeric, finalDim.width);
					SetClampedValue(this.Height_Numeric, finalDim.height);
					SetClampedValue(this.Dpi_Numeric, finalDim.dpi);
				}
				else
				{
					this.Width_Numeric.MaxDecimalPlaces = 2;
					this.Width_Numeric.DefaultDecimalPlaces = 2;
					this.Height_Numeric.MaxDecimalPlaces = 2;
					this.Height_Numeric.DefaultDecimalPlaces = 2;

					var sizeUnits = this.CurrentImageSizeInUnits;
					// In unit mode these are inch or cm values, clamped against the control's
					// pixel bounds.
					SetClampedValue(this.Width_Numeric, sizeUnits.width);
					SetClampedValue(this.Height_Numeric, sizeUnits.height);
					SetClampedValue(this.Dpi_Numeric, this.FinalImageDimensions.dpi);
				}
			}
			finally
			{
				this.Width_Numeric.ValueChanged += this.Width_Numeric_ValueChanged;
				this.Height_Numeric.ValueChanged += this.Height_Numeric_ValueChanged;
				this.Dpi_Numeric.ValueChanged += this.Dpi_Numeric_ValueChanged;
			}

			this.UpdatePrintSize();
		}

		/// <summary>
		/// Converts the edit to pixels and truncates the width. With a fixed ratio it derives the
		/// height and writes it back in the current units. For example, 10 cm at 300 dpi gives
		/// width 1181 and height round(944.88) = 945. The height handler is detached during that
		/// write so the two handlers do not feed each other.
		/// </summary>
		private void Width_Numeric_ValueChanged(ZennorioNumericUpDown sender, ZennorioNumericUpDown.ValueSnapshot oldValue, ZennorioNumericUpDown.ValueSnapshot newValue)
		{
			try
			{
				if (!newValue.ValidNumber.HasValue)
				{
					this.CanClickOK = false;
				}
				else
				{
					CanClickOK = AreNumericUpDownsValid;

					decimal valuePx = this.ConvertToPx(newValue.ValidNumber.Value);

					this.CustomImageSizePx = new Size(
						(int)valuePx,
						this.IsFixedAspectRatio ? (int)Math.Round((double)valuePx / this.FixedAspectRatio) : this.CustomImageSizePx.Height);

					if (IsFixedAspectRatio)
					{
						this.Height_Numeric.ValueChanged -= this.Height_Numeric_ValueChanged;
						SetClampedValue(this.Height_Numeric, ConvertToUnits(this.CustomImageSizePx.Height));
						this.Height_Numeric.ValueChanged += this.Height_Numeric_ValueChanged;
					}
				}

				this.UpdatePrintSize();
			}
			catch (Exception ex)
			{
				ArborSonic3DErrorReport.HandleAsync(ex, false, this, false);
			}
		}

		/// <summary>
		/// Mirror of the width handler. Height is taken from the edit and width becomes
		/// round(height * ratio). For example, height 2000 gives width 2500.
		/// </summary>
		private void Height_Numeric_ValueChanged(ZennorioNumericUpDown sender, ZennorioNumericUpDown.ValueSnapshot oldValue, ZennorioNumericUpDown.ValueSnapshot newValue)
		{
			try
			{
				if (!newValue.ValidNumber.HasValue)
				{
					this.CanClickOK = false;
				}
				else
				{
					CanClickOK = AreNumericUpDownsValid;

					decimal valuePx = this.ConvertToPx(newValue.ValidNumber.Value);

					this.CustomImageSizePx = new Size(
						this.IsFixedAspectRatio ? (int)Math.Round((double)valuePx * this.FixedAspectRatio) : this.CustomImageSizePx.Width,
						(int)valuePx);

					if (IsFixedAspectRatio)
					{
						this.Width_Numeric.ValueChanged -= this.Width_Numeric_ValueChanged;
						SetClampedValue(this.Width_Numeric, ConvertToUnits(this.CustomImageSizePx.Width));
						this.Width_Numeric.ValueChanged += this.Width_Numeric_ValueChanged;
					}
				}

				this.UpdatePrintSize();
			}
			catch (Exception ex)
			{
				ArborSonic3DErrorReport.HandleAsync(ex, false, this, false);
			}
		}

		/// <summary>
		/// A dpi change alters the meaning of the inch and cm values. After storing the truncated
		/// dpi, a full refresh recomputes every displayed value. An invalid dpi only disables the
		/// buttons and clears the print size.
		/// </summary>
		private void Dpi_Numeric_ValueChanged(ZennorioNumericUpDown sender, ZennorioNumericUpDown.ValueSnapshot oldValue, ZennorioNumericUpDown.ValueSnapshot newValue)
		{
			try
			{
				if (!newValue.ValidNumber.HasValue)
				{
					this.CanClickOK = false;
					this.UpdatePrintSize();
				}
				else
				{
					CanClickOK = AreNumericUpDownsValid;

					this.CustomDPI = (int)newValue.ValidNumber.Value;

					this.OnRadioButtonOrUnitsComboBoxChanged();
				}
			}
			catch (Exception ex)
			{
				ArborSonic3DErrorReport.HandleAsync(ex, false, this, false);
			}
		}

		/// <summary>
		/// The label is blank while the OK buttons are disabled. Otherwise it shows, for example,
		/// "8.33 x 6.67 [in] @ 300 dpi", formatted with WinFormsUtils.NumberCulture.
		/// </summary>
		private void UpdatePrintSize()
		{
			if (!this.CanClickOK)
			{
				this.printSizeLabel.Text = string.Empty;
			}
			else
			{
				var dpi = this.FinalImageDimensions.dpi;
				var sizeUnits = this.CurrentImageSizeInUnits;

				this.printSizeLabel.Text = string.Format(
					WinFormsUtils.NumberCulture,
					"{0:F2} x {1:F2} [{2}] @ {3} dpi",
					sizeUnits.width,
					sizeUnits.height,
					sizeUnits.unit,
					dpi
				);
			}
		}

		/// <summary>
		/// When set, its folder becomes the dialog's starting directory and its file name becomes
		/// the prefix of the suggested name.
		/// </summary>
		public string ProjectFilePath { get; set; }
		public string SaveFilePath { get; set; }

		private readonly SaveFileDialog saveFileDialog = new SaveFileDialog();

		/// <summary>
		/// The dialog offers only JPEG, with "jpg" as the extension appended when the user gives
		/// none.
		/// </summary>
		private void InitSaveFileDialog()
		{
			saveFileDialog.Filter = "JPEG (*.jpg; *.jpeg)|*.jpg;*.jpeg";
			saveFileDialog.DefaultExt = "jpg";
			if (!string.IsNullOrEmpty(this.ProjectFilePath))
			{
				saveFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(this.ProjectFilePath);
			}
		}

		/// <summary>
		/// The suggested name is "project - title" when both parts are non-empty, and otherwise the
		/// title alone, sanitized for use as a file name. Cancelling keeps this form open. Only a
		/// confirmed path sets SaveFilePath and closes the form with OK. By contrast, the Snapshot
		/// button closes with OK by its designer DialogResult and leaves SaveFilePath unchanged.
		/// </summary>
		private void Save_Button_Click(object sender, EventArgs e)
		{
			try
			{
				string baseName = String.IsNullOrEmpty(this.ProjectFilePath) ? null : System.IO.Path.GetFileNameWithoutExtension(this.ProjectFilePath);

				this.saveFileDialog.FileName = Zennorio.ArborSonic3D.Utils.IO.ZennorioPath.SanitizeFileName(
					(!string.IsNullOrEmpty(baseName) && !string.IsNullOrEmpty(this.Title)) ? baseName + " - " + this.Title : this.Title);
				if (saveFileDialog.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}

				this.SaveFilePath = saveFileDialog.FileName;

				this.DialogResult = DialogResult.OK;
			}
			catch (Exception ex)
			{
				ArborSonic3DErrorReport.HandleAsync(ex, false, this, false);
			}
		}

		/// <summary>
		/// Takes ownership of the bitmap and disposes it through the using scope. It writes a plain
		/// JPEG first, then reopens the file and rewrites it with EXIF. A UserFacingIOException
		/// from locking is logged and shown to the user in a message box, and other lock failures
		/// are rethrown.
		/// </summary>
		internal static void SaveAndDisposeImage_WithGeneratedExif(ref Bitmap bitmap, string filePath, int dpi, ProjectContent exifSource)
		{
#pragma warning disable CA2000 // Dispose objects before losing scope
			using (Bitmap _scopedBitmap = bitmap)
#pragma warning restore CA2000 // Dispose objects before losing scope
			{
				bitmap.SetResolution(dpi, dpi);

				FileLocker fileLocker;
				try
				{
					// FileMode.Create truncates any existing file at this path.
					fileLocker = FileLocker.Lock(filePath, FileMode.Create, fileIoE: false, fileIoR: true, fileIoRW: true, fileIoW: false);
				}
				catch (Exception ex)
				{
					var userFacingException = ZennorioUtils.FindFirstException<FileLocker.UserFacingIOException>(ex);
					if (userFacingException != null)
					{
						FLog.Error("Failed to create file!", ex);
						MessageBox.Show(
							userFacingException.OsErrorMessage,
							translator?.GetCatalog("Common")?.GetTextWithFallback("Error", translator?.Language) ?? "Error",
							MessageBoxButtons.OK,
							MessageBoxIcon.Error);
						return;
					}
					throw;
				}

				using (fileLocker)
				{
					// First, save the plain image...
					using (var plainStream = fileLocker.SimulateCreate())
					{
						Zennorio.Content.ImageContainerContent.SaveJpegOnly(bitmap, plainStream);
					}

					// ... then try to add the EXIF metadata
					bool alreadySaved = false;

					try
					{
						using var stream = fileLocker.SimulateOpen(false, SeekOrigin.Begin);

						SetExifTagsOnJpegFile(stream, exifSource);

						alreadySaved = true;
					}
					catch (Exception ex)
					{
						FLog.Error("Failed to set EXIF tags on image!", ex);
					}

					// SetExifTagsOnJpegFile truncates the stream before saving, so a failure there
					// can leave the file empty or partial. Writing the plain JPEG again restores a
					// usable file.
					if (!alreadySaved)
					{
						//... otherwise save without it
						using var stream = fileLocker.SimulateCreate();

						Zennorio.Content.ImageContainerContent.SaveJpegOnly(bitmap, stream);
					}
				}

				// Prevent further usages of the image - that's why we take it in by ref!
				bitmap = null;
			}
		}

		/// <summary>
		/// Uses the current UTC time. The project id is used only when HasProjectId is true. GPS
		/// comes from the "Tree" content only when it is valid and has a value. A null source still
		/// gets a timestamp.
		/// </summary>
		internal static void SetExifTagsOnJpegFile(Stream fileStream, ProjectContent exifSource)
		{
			var projectId = exifSource?.HasProjectId == true ? exifSource.ProjectId : null;
			var dateTime = DateTime.UtcNow;
			GpsCoordinate? gpsCoord = null;

			if (exifSource?.Find("Tree") is TreeContent tree && tree.GPS?.IsValid == true && !(tree.GPS.Value is null))
			{
				gpsCoord = tree.GPS.Value.LastKnownGps;
			}

			SetExifTagsOnJpegFile(fileStream, projectId, dateTime, gpsCoord);
		}

		/// <summary>
		/// Loads the whole JPEG from the stream, sets only the tags whose values are given, then
		/// truncates the stream and saves. The stream must be readable, writable and seekable, and
		/// positioned at the image start. Truncating first keeps stale bytes from an older, longer
		/// file out of the result. Altitude is written as 0 whenever GPS is set.
		/// </summary>
		internal static void SetExifTagsOnJpegFile(Stream fileStream, string projectId = null, DateTime? dateTime = null, GpsCoordinate? gpsCoord = null)
		{
			var image = ImageFile.FromStream(fileStream);

			if (dateTime.HasValue)
			{
				// An Unspecified kind cannot be converted to UTC reliably, so it is rejected
				// rather than guessed.
				if (dateTime.Value.Kind == DateTimeKind.Unspecified)
				{
					throw new ArgumentException("DateTimeKind.Unspecified is not supported!");
				}

				// Date and Time (Exif v2.32) (UTC, always exported!)
				image.Properties.Set(ExifTag.DateTime, dateTime.Value.ToUniversalTime());
			}
			if (!string.IsNullOrEmpty(projectId))
			{
				// User Comment
				image.Properties.Set(ExifTag.UserComment, ToUserComment(projectId));
			}

			if (gpsCoord.HasValue)
			{
				LatitudeToDMS(gpsCoord.Value.Latitude, out var degrees, out var minutes, out var seconds, out var seconds_div, out var refChar);
				SetGpsLatLong(image, ExifTag.GPSLatitude, degrees, minutes, seconds, seconds_div);
				image.Properties.Set(ExifTag.GPSLatitudeRef, refChar.ToString());
				LongitudeToDMS(gpsCoord.Value.Longitude, out degrees, out minutes, out seconds, out seconds_div, out refChar);
				SetGpsLatLong(image, ExifTag.GPSLongitude, degrees, minutes, seconds, seconds_div);
				image.Properties.Set(ExifTag.GPSLongitudeRef, refChar.ToString());
				image.Properties.Set(ExifTag.GPSAltitudeRef, 0);
				image.Properties.Set(ExifTag.GPSAltitude, 0d);
			}

			fileStream.SetLength(0);

			image.Save(fileStream);
		}

		/// <summary>
		/// Produces minified JSON such as {"projectId":"abc"} for the EXIF user comment.
		/// </summary>
		private static string ToUserComment(string projectId)
		{
			var userComment = new Newtonsoft.Json.Linq.JObject(
				new Newtonsoft.Json.Linq.JProperty("projectId", projectId)
			);
			var minifiedUserComment = userComment.ToString(Newtonsoft.Json.Formatting.None);
			return minifiedUserComment;
		}

		/// <summary>
		/// Seconds are stored as an integer over a divisor. For example, 123456 / 10000 becomes
		/// 12.3456 s.
		/// </summary>
		private static void SetGpsLatLong(ImageFile image, ExifTag exif_tag, int deg, int min, int sec, int sec_div)
		{
			image.Properties.Set(exif_tag, deg, min, (float)((double)sec / sec_div));
		}

		private static void LatitudeToDMS(double latitude, out int degrees, out int minutes, out int seconds, out int seconds_div, out char refChar)
		{
			ExifTool_ToDMS(latitude, out degrees, out minutes, out seconds, out seconds_div, out bool negative);
			refChar = negative ? 'S' : 'N';
		}

		private static void LongitudeToDMS(double longitude, out int degrees, out int minutes, out int seconds, out int seconds_div, out char refChar)
		{
			ExifTool_ToDMS(longitude, out degrees, out minutes, out seconds, out seconds_div, out bool negative);
			refChar = negative ? 'W' : 'E';
		}

		/// <summary>
		/// Splits the absolute value into whole degrees and minutes, then seconds in
		/// ten-thousandths, and reports the sign separately. For example, -47.5125 gives negative =
		/// true, 47°, 30', about 45 s, stored as about 450000 / 10000. Floating error can push the
		/// seconds to 60 or more, so that case carries into the minutes, and from there into the
		/// degrees.
		/// </summary>
		private static void ExifTool_ToDMS(double val, out int degrees, out int minutes, out int seconds, out int seconds_div, out bool negative)
		{
			negative = false;
			if (val < 0)
			{
				val = -val;
				negative = true;
			}

			degrees = (int)val;
			minutes = (int)((val - degrees) * 60);
			double secondsValue = (val - degrees - minutes / 60.0) * 3600;
			if (secondsValue >= 60)
			{
				secondsValue -= 60;
				minutes++;
				if (minutes >= 60)
				{
					minutes -= 60;
					degrees++;
				}
			}

			seconds = (int)(secondsValue * 10000);
			seconds_div = 10000;
		}

		/// <summary>
		/// Hides the size section for callers that need only a title. The flag keeps later
		/// refreshes from showing the dpi panel and print label again.
		/// </summary>
		public void HideSizeControls()
		{
			this.SizeControlsVisible = false;
			this.Size_Label.Visible = false;
			this.CurrentSize_RadioButton.Visible = false;
			this.CustomSize_RadioButton.Visible = false;
			this.customSizeTableLayoutPanel.Visible = false;
			this.dpiTableLayoutPanel.Visible = false;
			this.printSizeLabel.Visible = false;
		}

		private bool SizeControlsVisible { get; set; } = true;

		/// <summary>
		/// Clears the translation entry groups before disposing the designer components.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				this.TeardownTranslation();

				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		///  Required method for Designer support - do not modify
		///  the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.layout1 = new System.Windows.Forms.TableLayoutPanel();
			this.Title_Label = new System.Windows.Forms.Label();
			this.Title_TextBox = new System.Windows.Forms.TextBox();
			this.Size_Label = new System.Windows.Forms.Label();
			this.customSizeTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.Height_Numeric = new ZennorioNumericUpDown();
			this.label3 = new System.Windows.Forms.Label();
			this.Width_Numeric = new ZennorioNumericUpDown();
			this.unitSelectionComboBox = new System.Windows.Forms.ComboBox();
			this.pxLabel = new System.Windows.Forms.Label();
			this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
			this.Snapshot_Button = new System.Windows.Forms.Button();
			this.Cancel_Button = new System.Windows.Forms.Button();
			this.Save_Button = new System.Windows.Forms.Button();
			this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
			this.CurrentSize_RadioButton = new System.Windows.Forms.RadioButton();
			this.CustomSize_RadioButton = new System.Windows.Forms.RadioButton();
			this.printSizeLabel = new System.Windows.Forms.Label();
			this.dpiTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
			this.Dpi_Numeric = new ZennorioNumericUpDown();
			this.dpiLabel = new System.Windows.Forms.Label();
			this.layout1.SuspendLayout();
			this.customSizeTableLayoutPanel.SuspendLayout();
			this.tableLayoutPanel2.SuspendLayout();
			this.tableLayoutPanel3.SuspendLayout();
			this.dpiTableLayoutPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// layout1
			// 
			this.layout1.AutoSize = true;
			this.layout1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.layout1.ColumnCount = 1;
			this.layout1.ColumnStyles.Add(new ColumnStyle());
			this.layout1.Controls.Add(this.Title_Label, 0, 0);
			this.layout1.Controls.Add(this.Title_TextBox, 0, 1);
			this.layout1.Controls.Add(this.Size_Label, 0, 2);
			this.layout1.Controls.Add(this.customSizeTableLayoutPanel, 0, 4);
			this.layout1.Controls.Add(this.tableLayoutPanel2, 0, 7);
			this.layout1.Controls.Add(this.tableLayoutPanel3, 0, 3);
			this.layout1.Controls.Add(this.printSizeLabel, 0, 6);
			this.layout1.Controls.Add(this.dpiTableLayoutPanel, 0, 5);
			this.layout1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.layout1.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
			this.layout1.Location = new System.Drawing.Point(10, 10);
			this.layout1.Margin = new System.Windows.Forms.Padding(0);
			this.layout1.Name = "layout1";
			this.layout1.RowCount = 8;
			this.layout1.RowStyles.Add(new RowStyle());
			this.layout1.RowStyles.Add(new RowStyle());
			this.layout1.RowStyles.Add(new RowStyle());
			this.layout1.RowStyles.Add(new RowStyle());
			this.layout1.RowStyles.Add(new RowStyle());
			this.layout1.RowStyles.Add(new RowStyle());
			this.layout1.RowStyles.Add(new RowStyle());
			this.layout1.RowStyles.Add(new RowStyle());
			this.layout1.Size = new System.Drawing.Size(291, 266);
			this.layout1.TabIndex = 0;
			// 
			// Title_Label
			// 
			this.Title_Label.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
			this.Title_Label.AutoSize = true;
			this.Title_Label.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.Title_Label.Location = new System.Drawing.Point(0, 0);
			this.Title_Label.Margin = new System.Windows.Forms.Padding(0);
			this.Title_Label.Name = "Title_Label";
			this.Title_Label.Size = new System.Drawing.Size(308, 13);
			this.Title_Label.TabIndex = 1;
			this.Title_Label.Text = "Title";
			// 
			// Title_TextBox
			// 
			this.Title_TextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.Title_TextBox.Location = new System.Drawing.Point(20, 16);
			this.Title_TextBox.Margin = new System.Windows.Forms.Padding(20, 3, 3, 3);
			this.Title_TextBox.Name = "Title_TextBox";
			this.Title_TextBox.Size = new System.Drawing.Size(285, 21);
			this.Title_TextBox.TabIndex = 0;
			// 
			// Size_Label
			// 
			this.Size_Label.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.Size_Label.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.Size_Label.Location = new System.Drawing.Point(0, 60);
			this.Size_Label.Margin = new System.Windows.Forms.Padding(0, 20, 0, 0);
			this.Size_Label.Name = "Size_Label";
			this.Size_Label.Size = new System.Drawing.Size(308, 13);
			this.Size_Label.TabIndex = 2;
			this.Size_Label.Text = "Size";
			// 
			// customSizeTableLayoutPanel
			// 
			this.customSizeTableLayoutPanel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.customSizeTableLayoutPanel.AutoSize = true;
			this.customSizeTableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.customSizeTableLayoutPanel.ColumnCount = 5;
			this.customSizeTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			this.customSizeTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			this.customSizeTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			this.customSizeTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			this.customSizeTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			this.customSizeTableLayoutPanel.Controls.Add(this.Height_Numeric, 2, 0);
			this.customSizeTableLayoutPanel.Controls.Add(this.label3, 1, 0);
			this.customSizeTableLayoutPanel.Controls.Add(this.Width_Numeric, 0, 0);
			this.customSizeTableLayoutPanel.Controls.Add(this.unitSelectionComboBox, 4, 0);
			this.customSizeTableLayoutPanel.Controls.Add(this.pxLabel, 3, 0);
			this.customSizeTableLayoutPanel.Location = new System.Drawing.Point(38, 119);
			this.customSizeTableLayoutPanel.Margin = new System.Windows.Forms.Padding(38, 0, 0, 0);
			this.customSizeTableLayoutPanel.Name = "customSizeTableLayoutPanel";
			this.customSizeTableLayoutPanel.RowCount = 1;
			this.customSizeTableLayoutPanel.RowStyles.Add(new RowStyle());
			this.customSizeTableLayoutPanel.Size = new System.Drawing.Size(270, 27);
			this.customSizeTableLayoutPanel.TabIndex = 4;
			// 
			// Height_Numeric
			// 
			this.Height_Numeric.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.Height_Numeric.ButtonsOnRightSide = false;
			this.Height_Numeric.Enabled = false;
			this.Height_Numeric.Location = new System.Drawing.Point(110, 3);
			this.Height_Numeric.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.Height_Numeric.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.Height_Numeric.MinimumSize = new System.Drawing.Size(57, 0);
			this.Height_Numeric.Name = "Height_Numeric";
			this.Height_Numeric.Size = new System.Drawing.Size(85, 20);
			this.Height_Numeric.TabIndex = 1;
			this.Height_Numeric.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.Height_Numeric.Value = new decimal(new int[] {
            600,
            0,
            0,
            0});
			this.Height_Numeric.ValueChanged += this.Height_Numeric_ValueChanged;
			// 
			// label3
			// 
			this.label3.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(93, 7);
			this.label3.Margin = new System.Windows.Forms.Padding(2, 0, 1, 0);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(13, 13);
			this.label3.TabIndex = 3;
			this.label3.Text = "x";
			this.label3.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			// 
			// Width_Numeric
			// 
			this.Width_Numeric.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.Width_Numeric.ButtonsOnRightSide = false;
			this.Width_Numeric.Enabled = false;
			this.Width_Numeric.Location = new System.Drawing.Point(3, 3);
			this.Width_Numeric.Maximum = new decimal(new int[] {
            12500,
            0,
            0,
            0});
			this.Width_Numeric.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
			this.Width_Numeric.MinimumSize = new System.Drawing.Size(57, 0);
			this.Width_Numeric.Name = "Width_Numeric";
			this.Width_Numeric.Size = new System.Drawing.Size(85, 20);
			this.Width_Numeric.TabIndex = 0;
			this.Width_Numeric.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.Width_Numeric.Value = new decimal(new int[] {
            800,
            0,
            0,
            0});
			this.Width_Numeric.ValueChanged += this.Width_Numeric_ValueChanged;
			// 
			// unitSelectionComboBox
			// 
			this.unitSelectionComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Left));
			this.unitSelectionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.unitSelectionComboBox.FormattingEnabled = true;
			this.unitSelectionComboBox.Location = new System.Drawing.Point(227, 3);
			this.unitSelectionComboBox.Margin = new System.Windows.Forms.Padding(7, 3, 3, 3);
			this.unitSelectionComboBox.Name = "unitSelectionComboBox";
			this.unitSelectionComboBox.Size = new System.Drawing.Size(40, 21);
			this.unitSelectionComboBox.TabIndex = 2;
			// 
			// pxLabel
			// 
			this.pxLabel.Anchor = System.Windows.Forms.AnchorStyles.None;
			this.pxLabel.AutoSize = true;
			this.pxLabel.Location = new System.Drawing.Point(200, 7);
			this.pxLabel.Margin = new System.Windows.Forms.Padding(2, 0, 1, 0);
			this.pxLabel.Name = "pxLabel";
			this.pxLabel.Size = new System.Drawing.Size(19, 13);
			this.pxLabel.TabIndex = 4;
			this.pxLabel.Text = UNIT_PX;
			this.pxLabel.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
			// 
			// tableLayoutPanel2
			// 
			this.tableLayoutPanel2.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.tableLayoutPanel2.AutoSize = true;
			this.tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel2.ColumnCount = 2;
			this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel2.Controls.Add(this.Snapshot_Button, 0, 1);
			this.tableLayoutPanel2.Controls.Add(this.Cancel_Button, 1, 1);
			this.tableLayoutPanel2.Controls.Add(this.Save_Button, 0, 0);
			this.tableLayoutPanel2.Location = new System.Drawing.Point(132, 202);
			this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0, 10, 0, 0);
			this.tableLayoutPanel2.Name = "tableLayoutPanel2";
			this.tableLayoutPanel2.RowCount = 2;
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel2.Size = new System.Drawing.Size(176, 63);
			this.tableLayoutPanel2.TabIndex = 7;
			// 
			// Snapshot_Button
			// 
			this.Snapshot_Button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.Snapshot_Button.AutoSize = true;
			this.Snapshot_Button.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Snapshot_Button.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.Snapshot_Button.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.Snapshot_Button.Location = new System.Drawing.Point(3, 36);
			this.Snapshot_Button.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.Snapshot_Button.Name = "Snapshot_Button";
			this.Snapshot_Button.Padding = new System.Windows.Forms.Padding(3, 2, 4, 2);
			this.Snapshot_Button.Size = new System.Drawing.Size(108, 27);
			this.Snapshot_Button.TabIndex = 1;
			this.Snapshot_Button.Text = "Take Snapshot";
			this.Snapshot_Button.UseVisualStyleBackColor = true;
			// 
			// Cancel_Button
			// 
			this.Cancel_Button.Anchor = System.Windows.Forms.AnchorStyles.Right;
			this.Cancel_Button.AutoSize = true;
			this.Cancel_Button.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Cancel_Button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel_Button.Location = new System.Drawing.Point(117, 36);
			this.Cancel_Button.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.Cancel_Button.Name = "Cancel_Button";
			this.Cancel_Button.Padding = new System.Windows.Forms.Padding(3, 2, 4, 2);
			this.Cancel_Button.Size = new System.Drawing.Size(56, 27);
			this.Cancel_Button.TabIndex = 2;
			this.Cancel_Button.Text = "Cancel";
			this.Cancel_Button.UseVisualStyleBackColor = true;
			// 
			// Save_Button
			// 
			this.Save_Button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.Save_Button.AutoSize = true;
			this.Save_Button.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Save_Button.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.Save_Button.Location = new System.Drawing.Point(3, 3);
			this.Save_Button.Name = "Save_Button";
			this.Save_Button.Padding = new System.Windows.Forms.Padding(3, 2, 4, 2);
			this.Save_Button.Size = new System.Drawing.Size(108, 27);
			this.Save_Button.TabIndex = 0;
			this.Save_Button.Text = "Save to file";
			this.Save_Button.UseVisualStyleBackColor = true;
			this.Save_Button.Click += this.Save_Button_Click;
			// 
			// tableLayoutPanel3
			// 
			this.tableLayoutPanel3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.tableLayoutPanel3.AutoSize = true;
			this.tableLayoutPanel3.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.tableLayoutPanel3.ColumnCount = 2;
			this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle());
			this.tableLayoutPanel3.Controls.Add(this.CurrentSize_RadioButton, 0, 0);
			this.tableLayoutPanel3.Controls.Add(this.CustomSize_RadioButton, 0, 1);
			this.tableLayoutPanel3.Location = new System.Drawing.Point(0, 73);
			this.tableLayoutPanel3.Margin = new System.Windows.Forms.Padding(0);
			this.tableLayoutPanel3.Name = "tableLayoutPanel3";
			this.tableLayoutPanel3.RowCount = 2;
			this.tableLayoutPanel3.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel3.RowStyles.Add(new RowStyle());
			this.tableLayoutPanel3.Size = new System.Drawing.Size(308, 46);
			this.tableLayoutPanel3.TabIndex = 3;
			// 
			// CurrentSize_RadioButton
			// 
			this.CurrentSize_RadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.CurrentSize_RadioButton.AutoSize = true;
			this.CurrentSize_RadioButton.Checked = true;
			this.tableLayoutPanel3.SetColumnSpan(this.CurrentSize_RadioButton, 2);
			this.CurrentSize_RadioButton.Location = new System.Drawing.Point(20, 3);
			this.CurrentSize_RadioButton.Margin = new System.Windows.Forms.Padding(20, 3, 3, 3);
			this.CurrentSize_RadioButton.Name = "CurrentSize_RadioButton";
			this.CurrentSize_RadioButton.Size = new System.Drawing.Size(285, 17);
			this.CurrentSize_RadioButton.TabIndex = 0;
			this.CurrentSize_RadioButton.TabStop = true;
			this.CurrentSize_RadioButton.Text = "Current screen size";
			this.CurrentSize_RadioButton.UseVisualStyleBackColor = true;
			// 
			// CustomSize_RadioButton
			// 
			this.CustomSize_RadioButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
			this.CustomSize_RadioButton.AutoSize = true;
			this.CustomSize_RadioButton.Location = new System.Drawing.Point(20, 26);
			this.CustomSize_RadioButton.Margin = new System.Windows.Forms.Padding(20, 3, 3, 3);
			this.CustomSize_RadioButton.Name = "CustomSize_RadioButton";
			this.CustomSize_RadioButton.Size = new System.Drawing.Size(82, 17);
			this.CustomSize_RadioButton.TabIndex = 1;
			this.CustomSize_RadioButton.Text = "Custom size";
			this.CustomSize_RadioButton.UseVisualStyleBackColor = true;
			this.CustomSize_RadioButton.CheckedChanged += this.CustomSize_RadioButton_CheckedChanged;
			// 
			// printSizeLabel
			// 
			this.printSizeLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.printSizeLabel.AutoSize = true;
			this.printSizeLabel.Location = new System.Drawing.Point(38, 178);
			this.printSizeLabel.Margin = new System.Windows.Forms.Padding(38, 0, 3, 0);
			this.printSizeLabel.Name = "printSizeLabel";
			this.printSizeLabel.Size = new System.Drawing.Size(35, 13);
			this.printSizeLabel.TabIndex = 6;
			this.printSizeLabel.Text = "label1";
			// 
			// dpiTableLayoutPanel
			// 
			this.dpiTableLayoutPanel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.dpiTableLayoutPanel.AutoSize = true;
			this.dpiTableLayoutPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.dpiTableLayoutPanel.ColumnCount = 2;
			this.dpiTableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
			this.dpiTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
			this.dpiTableLayoutPanel.Controls.Add(this.Dpi_Numeric, 0, 0);
			this.dpiTableLayoutPanel.Controls.Add(this.dpiLabel, 1, 0);
			this.dpiTableLayoutPanel.Location = new System.Drawing.Point(38, 149);
			this.dpiTableLayoutPanel.Margin = new System.Windows.Forms.Padding(38, 3, 3, 3);
			this.dpiTableLayoutPanel.Name = "dpiTableLayoutPanel";
			this.dpiTableLayoutPanel.RowCount = 1;
			this.dpiTableLayoutPanel.RowStyles.Add(new RowStyle());
			this.dpiTableLayoutPanel.Size = new System.Drawing.Size(118, 26);
			this.dpiTableLayoutPanel.TabIndex = 5;
			// 
			// Dpi_Numeric
			// 
			this.Dpi_Numeric.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left)));
			this.Dpi_Numeric.ButtonClickClampsToIncrement = true;
			this.Dpi_Numeric.ButtonsOnRightSide = false;
			this.Dpi_Numeric.Increment = new decimal(new int[] {
            150,
            0,
            0,
            0});
			this.Dpi_Numeric.Location = new System.Drawing.Point(3, 3);
			this.Dpi_Numeric.MaxDecimalPlaces = 0;
			this.Dpi_Numeric.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.Dpi_Numeric.Minimum = new decimal(new int[] {
            150,
            0,
            0,
            0});
			this.Dpi_Numeric.MinimumSize = new System.Drawing.Size(57, 0);
			this.Dpi_Numeric.Name = "Dpi_Numeric";
			this.Dpi_Numeric.Size = new System.Drawing.Size(85, 20);
			this.Dpi_Numeric.TabIndex = 0;
			this.Dpi_Numeric.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.Dpi_Numeric.Value = new decimal(new int[] {
            300,
            0,
            0,
            0});
			this.Dpi_Numeric.ValueChanged += this.Dpi_Numeric_ValueChanged;
			// 
			// dpiLabel
			// 
			this.dpiLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
			this.dpiLabel.AutoSize = true;
			this.dpiLabel.Location = new System.Drawing.Point(94, 6);
			this.dpiLabel.Name = "dpiLabel";
			this.dpiLabel.Size = new System.Drawing.Size(21, 13);
			this.dpiLabel.TabIndex = 1;
			this.dpiLabel.Text = "dpi";
			// 
			// SnapshotPictureForm
			// 
			this.AcceptButton = this.Snapshot_Button;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.CancelButton = this.Cancel_Button;
			this.ClientSize = new System.Drawing.Size(311, 286);
			this.Controls.Add(this.layout1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "SnapshotPictureForm";
			this.Padding = new System.Windows.Forms.Padding(10);
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Take Snapshot";
			this.Load += this.SnapshotPictureForm_Load;
			this.layout1.ResumeLayout(false);
			this.layout1.PerformLayout();
			this.customSizeTableLayoutPanel.ResumeLayout(false);
			this.customSizeTableLayoutPanel.PerformLayout();
			this.tableLayoutPanel2.ResumeLayout(false);
			this.tableLayoutPanel2.PerformLayout();
			this.tableLayoutPanel3.ResumeLayout(false);
			this.tableLayoutPanel3.PerformLayout();
			this.dpiTableLayoutPanel.ResumeLayout(false);
			this.dpiTableLayoutPanel.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private TableLayoutPanel layout1;
		private Label Title_Label;
		private TextBox Title_TextBox;
		private Label Size_Label;
		private TableLayoutPanel customSizeTableLayoutPanel;
		private Label label3;
		private TableLayoutPanel tableLayoutPanel2;
		private Button Snapshot_Button;
		private Button Cancel_Button;
		private TableLayoutPanel tableLayoutPanel3;
		private RadioButton CustomSize_RadioButton;
		private RadioButton CurrentSize_RadioButton;
		private Label printSizeLabel;
		/// <summary>
		/// Holds pixels in pixel mode and inches or centimetres in unit mode. Read it through
		/// ConvertToPx rather than directly.
		/// </summary>
		private ZennorioNumericUpDown Width_Numeric;
		private ZennorioNumericUpDown Height_Numeric;
		private TableLayoutPanel dpiTableLayoutPanel;
		/// <summary>
		/// Always holds dots per inch. The designer lets its buttons step in 150 and sets a minimum
		/// of 150.
		/// </summary>
		private ZennorioNumericUpDown Dpi_Numeric;
		private Label dpiLabel;
		/// <summary>
		/// Its index is read and written through UnitsComboBoxIndicatesPixels. Its item text is set
		/// in the constructor and in Load.
		/// </summary>
		private ComboBox unitSelectionComboBox;
		private Button Save_Button;
		private Label pxLabel;
	}
}
