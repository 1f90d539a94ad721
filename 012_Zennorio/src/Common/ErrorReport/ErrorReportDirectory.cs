namespace Zennorio.ErrorReport {
	using System;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Xml.Linq;
	using System.Xml.XPath;

	/// <summary>
	/// The folder of saved error reports ("yyyy-MM-dd_HH-mm-ss_App.zip"). A report that is to be sent
	/// has a "*.unsent" marker beside it until the receiver has taken it. The receiver's address is
	/// the setting /Services/ErrorReportUrl in the AppSettings.xml of the folder's parent (the
	/// writable folder); without it reports are only saved.
	/// </summary>
	public static class ErrorReportDirectory {
		private const string UnsentMarkerExtension = ".unsent";
		private static int sendingUnsent;

		public static bool TrySave(ErrorReportBuilder builder, string dirPath, out string reportPath, out Exception exception) {
			reportPath = null;
			exception = null;
			try {
				reportPath = Save(builder, dirPath);
				return true;
			}
			catch (Exception ex) {
				exception = ex;
				return false;
			}
		}

		public static Task<(bool, Exception)> TrySaveAndSendAsync(ErrorReportBuilder builder, string dirPath, CancellationToken cancellationToken, IProgress<int> progress) {
			return TrySaveAndSendAsync(builder, dirPath, cancellationToken,
				progress == null ? null : new Progress<UploadProgressInfo>(p => progress.Report(p.Percent)));
		}

		public static async Task<(bool, Exception)> TrySaveAndSendAsync(ErrorReportBuilder builder, string dirPath, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress) {
			string reportPath;
			try {
				reportPath = Save(builder, dirPath);
				File.WriteAllText(reportPath + UnsentMarkerExtension, string.Empty);
			}
			catch (Exception ex) {
				return (false, ex);
			}

			try {
				bool sent = await TrySendAsync(reportPath, dirPath, cancellationToken, progress).ConfigureAwait(false);
				return (sent, null);
			}
			catch (Exception ex) {
				// the report stays unsent; BeginSendUnsentReports tries again
				return (false, ex);
			}
		}

		/// <summary>
		/// Sends the reports still marked unsent, in the background; one run at a time.
		/// </summary>
		public static void BeginSendUnsentReports(string dirPath) {
			if (string.IsNullOrEmpty(dirPath) || !Directory.Exists(dirPath)) return;
			if (Interlocked.Exchange(ref sendingUnsent, 1) == 1) return;

			Task.Run(async () => {
				try {
					foreach (string marker in Directory.GetFiles(dirPath, "*" + UnsentMarkerExtension)) {
						string reportPath = marker.Substring(0, marker.Length - UnsentMarkerExtension.Length);
						try {
							if (!File.Exists(reportPath)) {
								File.Delete(marker);
								continue;
							}
							if (!await TrySendAsync(reportPath, dirPath, CancellationToken.None, null).ConfigureAwait(false))
								break; // no receiver set
						}
						catch {
							break; // receiver unreachable: try again next time
						}
					}
				}
				finally {
					Interlocked.Exchange(ref sendingUnsent, 0);
				}
			});
		}

		private static string Save(ErrorReportBuilder builder, string dirPath) {
			if (builder == null) throw new ArgumentNullException(nameof(builder));
			if (string.IsNullOrEmpty(dirPath)) throw new ArgumentNullException(nameof(dirPath));

			Directory.CreateDirectory(dirPath);
			string stamp = builder.Info.CreationDate.ToLocalTime().ToString("yyyy-MM-dd_HH-mm-ss", CultureInfo.InvariantCulture);
			string reportPath = Path.Combine(dirPath, stamp + "_" + builder.AppName + ".zip");
			for (int i = 2; File.Exists(reportPath); i++)
				reportPath = Path.Combine(dirPath, stamp + "_" + builder.AppName + "_" + i.ToString(CultureInfo.InvariantCulture) + ".zip");

			using (var file = new FileStream(reportPath, FileMode.CreateNew, FileAccess.ReadWrite))
				builder.WriteTo(file);
			return reportPath;
		}

		/// <summary>
		/// POSTs the zip to the receiver; returns false when no receiver is set. The marker is
		/// removed once the receiver has answered with success.
		/// </summary>
		private static async Task<bool> TrySendAsync(string reportPath, string dirPath, CancellationToken cancellationToken, IProgress<UploadProgressInfo> progress) {
			string url = TryGetReceiverUrl(dirPath);
			if (string.IsNullOrEmpty(url)) return false;

			byte[] data = File.ReadAllBytes(reportPath);
			using (var client = new WebClient())
			using (cancellationToken.Register(client.CancelAsync)) {
				client.Headers[HttpRequestHeader.ContentType] = "application/zip";
				client.Headers["X-Report-Name"] = Path.GetFileName(reportPath);
				if (progress != null)
					client.UploadProgressChanged += (s, e) => progress.Report(new UploadProgressInfo(e.BytesSent, e.TotalBytesToSend));
				await client.UploadDataTaskAsync(new Uri(url), "POST", data).ConfigureAwait(false);
			}
			progress?.Report(new UploadProgressInfo(data.Length, data.Length));

			File.Delete(reportPath + UnsentMarkerExtension);
			return true;
		}

		private static string TryGetReceiverUrl(string dirPath) {
			try {
				string settingsFilePath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(dirPath)), "AppSettings.xml");
				if (!File.Exists(settingsFilePath)) return null;

				var doc = XDocument.Load(settingsFilePath, LoadOptions.None);
				string url = doc.XPathSelectElement("/o/Services/ErrorReportUrl")?.Attribute("v")?.Value?.Trim();
				return string.IsNullOrEmpty(url) ? null : url;
			}
			catch {
				return null;
			}
		}
	}
}
