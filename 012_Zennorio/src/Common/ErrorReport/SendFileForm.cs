/*
 * Shows a fixed-size modal dialog and starts the caller's send work once the dialog appears,
 * feeding its progress into the bar. Cancel or closing the window cancels the work's token, and
 * the dialog closes itself when the work ends. ShowAsync returns a task carrying the outcome.
 */
namespace Zennorio.ErrorReport {
	using System;
	using System.Drawing;
	using System.Threading;
	using System.Threading.Tasks;
	using System.Windows.Forms;

	/// <summary>
	/// A small modal window with a progress bar and a Cancel button, shown while a report is sent.
	/// </summary>
	public class SendFileForm : Form {
		private readonly ProgressBar progressBar;
		private readonly Button cancelButton;

		private SendFileForm() {
			Text = "Sending error report";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			MinimizeBox = false;
			MaximizeBox = false;
			ShowInTaskbar = false;
			ClientSize = new Size(360, 90);

			progressBar = new ProgressBar { Location = new Point(12, 15), Size = new Size(336, 23), Minimum = 0, Maximum = 100 };
			cancelButton = new Button { Text = "Cancel", Location = new Point(273, 55), Size = new Size(75, 23) };
			Controls.Add(progressBar);
			Controls.Add(cancelButton);
			CancelButton = cancelButton;
		}

		/// <summary>
		/// Runs <paramref name="sendAsync"/> while the window is shown; Cancel (or closing the window)
		/// cancels its token. The window closes when the work ends.
		/// </summary>
		public static Task ShowAsync(Func<CancellationToken, IProgress<int>, Task> sendAsync, Form parentForm = null) {
			if (sendAsync == null) throw new ArgumentNullException(nameof(sendAsync));

			// Set to true when the work finishes, to its exception when it fails, or to false when
			// the dialog closes first.
			var done = new TaskCompletionSource<bool>();

			void Show() {
				try {
					using (var cts = new CancellationTokenSource())
					using (var form = new SendFileForm()) {
						// Reports are clamped, so 130 shows as 100 and -5 as 0; the IsDisposed
						// check drops reports that arrive after the window has gone.
						var progress = new Progress<int>(p => {
							if (!form.IsDisposed)
								form.progressBar.Value = Math.Max(0, Math.Min(100, p));
						});
						form.cancelButton.Click += (s, e) => cts.Cancel();
						form.FormClosing += (s, e) => cts.Cancel();
						// The work starts on Shown so that it runs while the modal dialog's
						// message loop is active.
						form.Shown += async (s, e) => {
							try {
								await sendAsync(cts.Token, progress);
								done.TrySetResult(true);
							}
							catch (Exception ex) {
								done.TrySetException(ex);
							}
							finally {
								if (!form.IsDisposed) form.Close();
							}
						};
						if (parentForm != null && !parentForm.IsDisposed)
							form.ShowDialog(parentForm);
						else
							form.ShowDialog();
					}
					// When the work has already set a result, this false is ignored.
					done.TrySetResult(false);
				}
				catch (Exception ex) {
					done.TrySetException(ex);
				}
			}

			// BeginInvoke moves the dialog onto the parent's UI thread and returns at once, so the
			// caller waits on the returned task instead.
			if (parentForm != null && parentForm.InvokeRequired)
				parentForm.BeginInvoke((Action)Show);
			else
				Show();
			return done.Task;
		}
	}
}
