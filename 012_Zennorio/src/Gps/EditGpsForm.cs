/*
 * Lets the user choose one GPS coordinate by typing it, by moving the marker on a map, or by
 * loading positions stored with the project, and returns it through UserGPS when OK is accepted.
 * After construction, Initialize must run to build the map control and set the first position.
 * SetGps is the central step: it stores the coordinate and its source, then updates the text box
 * and marker, except the one the value came from. The static constructor subscribes map error
 * handlers once per process, and they reach only the newest form through lastInstance.
 * SetupTranslation must run before a connection error with no blocked-request message is shown,
 * since that path reads the translator.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Zennorio.Log;
using Zennorio.F3DModel;
using Zennorio.OldCommon.Translation;
using Zennorio.WinForms.Utils;

using GeometryCoordinate = GeoAPI.Geometries.Coordinate;


namespace Zennorio.Gps
{
	public partial class EditGpsForm : Form
	{
		/// <summary>
		/// Records where currentGps came from. SetGps uses it to skip rewriting the text box when
		/// the user typed the value, and to skip moving the marker when the user dragged it.
		/// OK_Button_Click refuses the placeholder InvalidInitialPos.
		/// </summary>
		private enum GpsSource
		{
			InvalidInitialPos,
			Project,
			Settings,
			TextBox,
			Map
		}


		private static readonly Color NormalTextBackground = SystemColors.Window;
		private static readonly Color ErrorTextBackground = Color.FromArgb(0xFF, 0xC9, 0xBE);

		/// <summary>
		/// The logger event handlers are static, so this field is their only route to a form. It
		/// always points at the most recently constructed instance.
		/// </summary>
		private static EditGpsForm lastInstance;

		// args 'gps'
		private ProjectLocations projectGps;
		/// <summary>
		/// Coordinate supplied by the caller. It is the fallback start position when no project
		/// locations are given.
		/// </summary>
		private GpsCoordinate? lastGps;

		/// <summary>
		/// Null whenever the text box holds text that TryParse rejects.
		/// </summary>
		private GpsCoordinate? currentGps;
		private GpsSource currentSource;

		private SharpMapControl mapControl;
		private ITranslator translator;
		private EntryGroup formEntries, commonEntries;

		/// <summary>
		/// Full error text built by ShowConnectionError, which the copy-to-clipboard button copies.
		/// </summary>
		private string lastConnectionError;

		/// <summary>
		/// Matches two signed decimals, each with '.' or ',' as its decimal mark, separated by a
		/// comma, semicolon or whitespace. The match is not anchored. For example, "48,5,9,1"
		/// greedily yields "48,5" and "9,1", while "48, 9" yields "48" and "9" because a comma
		/// followed by a space cannot be a decimal mark.
		/// </summary>
		private static Regex GpsRegex = new Regex(@"([+-]?\d+(?:[\.,]\d+)?)\s*[,;\s]\s*([+-]?\d+(?:[\.,]\d+)?)", RegexOptions.Compiled);

		/// <summary>
		/// One tile cache shared by every form instance, created once in the static constructor.
		/// </summary>
		internal static readonly MapTileCache TileCache;


		static EditGpsForm()
		{
			CustomLogger.Setup();

			CustomLogger.WebExceptionCaught += MapControl_WebExceptionCaught;
			CustomLogger.XBlockedExceptionCaught += MapControl_XBlockedExceptionCaught;
			CustomLogger.OtherExceptionCaught += MapControl_OtherExceptionCaught;

			TileCache = new MapTileCache(Program.AppPaths.WritableDir);
		}

		public EditGpsForm()
		{
			lastInstance = this; // create instance first since map callbacks can be called before this constructor exits

			InitializeComponent();

			ConnectionError_TableLayoutPanel.Enabled = false;
			ConnectionError_TableLayoutPanel.Visible = false;
		}

		/// <summary>
		/// Must be called before the form is shown. When the cache reports too little free space,
		/// Cleanup is given a size limit of 0 and the map control is given no cache directory.
		/// </summary>
		public void Initialize(ProjectLocations _projectGps, GpsCoordinate? _lastGps)
		{
			bool hasEnoughSpace = TileCache.HasEnoughFreeSpace();

			TileCache.Cleanup(hasEnoughSpace ? 524288000L : (long?)0, MapTileCache.DefaultMaxTileAge);

			projectGps = _projectGps;
			lastGps = _lastGps;

			mapControl = new SharpMapControl(hasEnoughSpace ? TileCache.DirectoryPath : null);

			mapControl.Dock = DockStyle.Fill;
			mapControl.MarkerPositionChanged += MapControl_MarkerPositionChanged;

			Map_GroupBox.Controls.Add(mapControl);

			Set_LoadGpsFrom_Visibility();

			// The start position is taken first from the project locations, then from lastGps.
			// Otherwise a 0,0 placeholder is used with an empty, red text box, so OK refuses it
			// until the user enters something.
			if(projectGps != null)
			{
				SetGps(projectGps.LastKnownGps, GpsSource.Project);
			}
			else if(lastGps.HasValue)
			{
				SetGps(lastGps, GpsSource.Settings);
			}
			else
			{
				SetGps(new GpsCoordinate(0, 0), GpsSource.InvalidInitialPos);
				Set_GpsTextBox_Text(null);
				Set_GpsTextBox_IsValid(false);
			}

			// A known start position gets the default zoom. The placeholder shows the whole world.
			if(currentSource == GpsSource.Project || currentSource == GpsSource.Settings)
			{
				mapControl.Zoom = ZoomLevel.Default;
			}
			else
			{
				mapControl.Zoom = ZoomLevel.World;
			}

			mapControl.Refresh();
		}

		private void EditGpsForm_Load(object sender, EventArgs e)
		{
			Gps_TextBox.Focus();

			ActiveControl = Gps_TextBox;
		}

		/// <summary>
		/// OK and both Cancel entries are translated from the shared "Common" catalog. The map
		/// group box text is set directly so that a colon can be appended to the translation.
		/// </summary>
		public void SetupTranslation(ITranslator translator)
		{
			this.translator = translator ?? throw new ArgumentNullException(nameof(translator));

			commonEntries = new EntryGroup(this.translator.GetCatalog("Common"));

			commonEntries.Add(new ControlEntry(OK_Button, "OK"));
			commonEntries.Add(new ControlEntry(Cancel_Button, "Cancel"));

			commonEntries.Add(new ToolStripItemEntry(Cancel_ToolStripMenuItem, "Cancel"));

			ICatalog catalog = this.translator.GetCatalog("EditGpsForm");

			formEntries = new EntryGroup(catalog);

			formEntries.Add(new ControlEntry(ConnectionError_Button));
			formEntries.Add(new ControlEntry(Map_GroupBox));

			formEntries.Add(new ToolStripItemEntry(BatteryBox_ToolStripMenuItem, "BatteryBox_MenuItem"));

			formEntries.Add(new ControlEntry(LoadGpsFrom_Button));

			Map_GroupBox.Text = catalog.GetTextWithFallback(nameof(Map_GroupBox), this.translator.Language) + ":";
		}

		/// <summary>
		/// Called from Dispose to drop the translation entries and the translator.
		/// </summary>
		private void UnloadTranslations()
		{
			commonEntries?.Clear();
			commonEntries = null;

			formEntries?.Clear();
			formEntries = null;

			translator = null;
		}

		/// <summary>
		/// The text box is only rewritten when the value did not come from it, which avoids
		/// replacing what the user is typing. The marker is only moved when the value did not come
		/// from the map.
		/// </summary>
		private void SetGps(GpsCoordinate? gps, GpsSource source)
		{
			currentGps = gps;

			currentSource = source;

			if(currentSource != GpsSource.TextBox)
			{
				Set_GpsTextBox_Text(currentGps?.ToString(GpsCoordinate.StringFormat.Display));
			}

			Set_GpsTextBox_IsValid(currentGps.HasValue);

			if(currentSource != GpsSource.Map)
			{
				Set_RedDot_Pos(currentGps);
			}
		}

		/// <summary>
		/// An empty text box means no coordinate was chosen yet, so the default zoom is applied
		/// before the settings coordinate is shown.
		/// </summary>
		private void LastGps_Button_Click(object sender, EventArgs e)
		{
			if(!IsHandleCreated || IsDisposed) return;

			// zoom out if first time setting gps
			bool zoomOut = string.IsNullOrWhiteSpace(Gps_TextBox.Text);

			if(zoomOut)
			{
				mapControl.Zoom = ZoomLevel.Default;
			}

			SetGps(lastGps, GpsSource.Settings);
		}

		/// <summary>
		/// Without a parsed coordinate, or with only the placeholder, the click does nothing and
		/// the dialog stays open.
		/// </summary>
		private void OK_Button_Click(object sender, EventArgs e)
		{
			if(!IsHandleCreated || IsDisposed) return;

			if(currentGps.HasValue && currentSource != GpsSource.InvalidInitialPos)
			{
				UserGPS = currentGps.Value;

				DialogResult = DialogResult.OK;
			}
		}

		/// <summary>
		/// Set only when OK is accepted.
		/// </summary>
		public GpsCoordinate UserGPS { get; private set; }

		/// <summary>
		/// Joins the message and the printed exception report with a blank line. For example,
		/// message "m" plus an exception gives "m", an empty line, then the report. The label shows
		/// xblockedErrorMessage when it is given, otherwise the translated default text.
		/// </summary>
		private void ShowConnectionError(string message, Exception exception, bool showButton, string xblockedErrorMessage)
		{
			if(!IsHandleCreated || IsDisposed) return;

			lastConnectionError = message ?? string.Empty;

			if(!string.IsNullOrEmpty(message) && exception != null)
			{
				lastConnectionError += Environment.NewLine + Environment.NewLine;
			}

			if(exception != null)
			{
				string exceptionError = ArborSonic3DErrorReport.Print(exception);

				lastConnectionError += exceptionError;
			}

			ConnectionError_Label.Text = !string.IsNullOrEmpty(xblockedErrorMessage) ? xblockedErrorMessage : translator.Get(nameof(EditGpsForm), nameof(ConnectionError_Label), true);

			ConnectionError_TableLayoutPanel.Enabled = true;
			ConnectionError_TableLayoutPanel.Visible = true;

			ConnectionError_Button.Visible = showButton;
			ConnectionError_Button.Enabled = showButton;
		}

		private void ConnectionError_Button_Click(object sender, EventArgs e)
		{
			if(!IsHandleCreated || IsDisposed) return;

			if(string.IsNullOrEmpty(lastConnectionError)) return;

			try
			{
				Clipboard.SetText(lastConnectionError);
			}
			catch
			{ }
		}

		/// <summary>
		/// Logs first, building a name such as "SharpMap no internet (Timeout): msg". Then it shows
		/// the error on the newest form. The copy button is hidden when the cause looks like lost
		/// connectivity.
		/// </summary>
		private static void MapControl_WebExceptionCaught(string message, Exception exception)
		{
			WebExceptionStatus? status;

			bool noInternet = IsNoInternetException(exception, out status);

			string name = noInternet ? "SharpMap no internet" : "SharpMap web exception";

			if(status.HasValue) name += string.Format(" ({0})", status.Value);

			if(!string.IsNullOrEmpty(message)) name += ": " + message;

			FLog.Error(name, exception); // so missing tiles remain reported in log

			EditGpsForm form = lastInstance;

			if(!form.IsHandleCreated || form.IsDisposed) return;

			form.TryBeginInvokeIfRequired(() => // don't invoke on main thread!
			{
				if(!form.IsHandleCreated || form.IsDisposed) return;

				// add extra error message just to visualize the status
				if(status.HasValue) message += string.Format(" (WebException.Status = {0})", status.Value);

				form.ShowConnectionError(message, exception, !noInternet, null);
			}, false);
		}

		/// <summary>
		/// The label shows the exception's own message, and no copy button is offered.
		/// </summary>
		private static void MapControl_XBlockedExceptionCaught(string message, Exception exception)
		{
			FLog.Error(message, exception); // XBlockedException is irrelevant

			EditGpsForm form = lastInstance;

			if(!form.IsHandleCreated || form.IsDisposed) return;

			form.TryBeginInvokeIfRequired(() => // don't invoke on main thread!
			{
				if(!form.IsHandleCreated || form.IsDisposed) return;

				form.ShowConnectionError(message, exception, false, exception.Message);
			}, false);
		}

		/// <summary>
		/// Only logged. No error is shown in the form.
		/// </summary>
		private static void MapControl_OtherExceptionCaught(string message, Exception exception)
		{
			FLog.Error("SharpMap unknown exception: " + message, exception);
		}

		/// <summary>
		/// Returns true only for an HttpRequestException that wraps a WebException with status
		/// NameResolutionFailure, Timeout or ConnectFailure. The status is output whenever such an
		/// inner WebException exists, even when the result is false.
		/// </summary>
		private static bool IsNoInternetException(Exception exception, out WebExceptionStatus? status)
		{
			status = default;

			try
			{
				if(exception is HttpRequestException)
				{
					WebException webException = exception.InnerException as WebException;

					if(webException != null)
					{
						status = webException.Status;

						return status == WebExceptionStatus.NameResolutionFailure || status == WebExceptionStatus.Timeout || status == WebExceptionStatus.ConnectFailure;
					}
				}

				return false;
			}
			catch(Exception exception2)
			{
				FLog.Debug("Check failed", exception2);

				return false;
			}
		}

		private void ZoomIn_ToolStripButton_Click(object sender, EventArgs e)
		{
			mapControl.RelativeZoom(true);
			mapControl.Refresh();
		}

		private void ZoomOut_ToolStripButton_Click(object sender, EventArgs e)
		{
			mapControl.RelativeZoom(false);
			mapControl.Refresh();
		}

		/// <summary>
		/// The handler is detached so that setting text from code does not re-enter SetGps as if
		/// the user had typed it.
		/// </summary>
		private void Set_GpsTextBox_Text(string str)
		{
			Gps_TextBox.TextChanged -= Gps_TextBox_TextChanged;

			Gps_TextBox.Text = str ?? string.Empty;

			Gps_TextBox.TextChanged += Gps_TextBox_TextChanged;
		}

		private void Set_GpsTextBox_IsValid(bool isValid)
		{
			Gps_TextBox.BackColor = isValid ? NormalTextBackground : ErrorTextBackground;
		}

		/// <summary>
		/// A failed parse passes null. That turns the box red and removes the marker without moving
		/// the map.
		/// </summary>
		private void Gps_TextBox_TextChanged(object sender, EventArgs e)
		{
			if(!IsHandleCreated || IsDisposed) return;

			bool success = TryParse(Gps_TextBox.Text, out GpsCoordinate gps);

			SetGps(success ? (GpsCoordinate?)gps : null, GpsSource.TextBox);
		}

		/// <summary>
		/// Commas are turned into dots and parsed with the invariant culture. If the GpsCoordinate
		/// constructor rejects the values with ArgumentOutOfRangeException, the method returns
		/// false instead of throwing.
		/// </summary>
		private static bool TryParse(string str, out GpsCoordinate gps)
		{
			gps = default;

			if(string.IsNullOrEmpty(str)) return false;

			Match match = GpsRegex.Match(str);

			if(!match.Success) return false;

			// Latitude
			string lat = match.Groups[1].Value?.Replace(',', '.');
			if(!double.TryParse(lat, NumberStyles.Float, CultureInfo.InvariantCulture, out double latVal)) return false;

			// Longitude
			string lon = match.Groups[2].Value?.Replace(',', '.');
			if(!double.TryParse(lon, NumberStyles.Float, CultureInfo.InvariantCulture, out double lonVal)) return false;

			try
			{
				gps = new GpsCoordinate(latVal, lonVal);
			}
			catch(ArgumentOutOfRangeException)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Pressing Return in the text box triggers the OK button.
		/// </summary>
		private void Gps_TextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if(!IsHandleCreated || IsDisposed) return;

			if(e.KeyCode == Keys.Return || e.KeyCode == Keys.Return)
			{
				OK_Button.PerformClick();
			}
		}

		/// <summary>
		/// Centers the map on the position before placing the marker. A null position removes the
		/// marker and leaves the view where it is.
		/// </summary>
		private void Set_RedDot_Pos(GpsCoordinate? pos)
		{
			if(pos.HasValue)
			{
				MapHelper.SetLocation(mapControl.Map, pos.Value);
			}

			if(pos.HasValue)
			{
				mapControl.SetMarkerLocation(MapHelper.FromGps(pos.Value), false);
			}
			else
			{
				mapControl.SetMarkerLocation(null, false);
			}
		}

		/// <summary>
		/// If the marker position cannot be converted, currentGps is reapplied with the TextBox
		/// source. That leaves the text as it is and moves the marker back to the last valid
		/// coordinate.
		/// </summary>
		private void MapControl_MarkerPositionChanged(object sender, GeometryCoordinate e)
		{
			if(!IsHandleCreated || IsDisposed) return;

			GpsCoordinate? gps = MapHelper.ToGps(e);

			if(gps.HasValue)
			{
				SetGps(gps.Value, GpsSource.Map);
			}
			else
			{
				SetGps(currentGps, GpsSource.TextBox);
			}
		}

		/// <summary>
		/// Each menu item is offered only when the project has that position. The button is hidden
		/// when neither position exists.
		/// </summary>
		private void Set_LoadGpsFrom_Visibility()
		{
			Android_ToolStripMenuItem.Available = projectGps?.AndroidGps.HasValue == true;
			BatteryBox_ToolStripMenuItem.Available = projectGps?.BatteryBox.HasValue == true;

			LoadGpsFrom_Button.Visible = Android_ToolStripMenuItem.Available || BatteryBox_ToolStripMenuItem.Available;
		}

		/// <summary>
		/// A second click on the button closes the open menu instead of showing it again.
		/// </summary>
		private void LoadGpsFrom_Button_Click(object sender, EventArgs e)
		{
			if(!IsHandleCreated || IsDisposed) return;

			ContextMenuStrip menu = LoadGpsFrom_ContextMenuStrip;

			if(menu.Visible)
			{
				menu.Close();

				return;
			}

			menu.Show(LoadGpsFrom_Button, new Point(0, LoadGpsFrom_Button.Height), ToolStripDropDownDirection.BelowRight); // bottom left, SharpCAD-like
		}

		private void Cancel_ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if(!IsHandleCreated || IsDisposed) return;

			LoadGpsFrom_ContextMenuStrip.Close();
		}

		/// <summary>
		/// Same zoom rule as the other load actions, then the project's Android position is
		/// applied.
		/// </summary>
		private void Android_ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if(!IsHandleCreated || IsDisposed) return;

			// zoom out if first time setting gps
			bool zoomOut = string.IsNullOrWhiteSpace(Gps_TextBox.Text);

			if(zoomOut)
			{
				mapControl.Zoom = ZoomLevel.Default;
			}

			SetGps(projectGps?.AndroidGps?.Gps, GpsSource.Project);
		}

		private void BatteryBox_ToolStripMenuItem_Click(object sender, EventArgs e)
		{
			if(!IsHandleCreated || IsDisposed) return;

			// zoom out if first time setting gps
			bool zoomOut = string.IsNullOrWhiteSpace(Gps_TextBox.Text);

			if(zoomOut)
			{
				mapControl.Zoom = ZoomLevel.Default;
			}

			SetGps(projectGps?.BatteryBox?.Gps, GpsSource.Project);
		}

		private void osmContributorsLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			System.Diagnostics.Process.Start("https://www.openstreetmap.org/copyright");
		}

		/// <summary>
		/// Translations are released before the designer components are disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				UnloadTranslations();
				components?.Dispose();
			}

			base.Dispose(disposing);
		}
	}
}
