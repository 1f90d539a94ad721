/*
 * Shows a modal update dialog that offers the server's installer and, on request, downloads,
 * verifies and starts it. ShowUpdateDownloader builds the form, blocks in ShowDialog and returns
 * the Result the form has set. The Download click handler creates the download folder and fetches
 * the installer through a WebClient with progress. It then checks the MD5 when the metadata gives
 * one, starts the installer and closes the dialog with a result. The webClient field is shared
 * with the FormClosing handler, so closing the dialog mid-download cancels it.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;

namespace Zennorio.Updater2.Gui
{
    /// <summary>
    /// Offers the newer (or server-offered older) version with its changes; on Download it fetches
    /// the installer into the download folder, checks its MD5 and starts it.
    /// </summary>
    internal class UpdaterForm : Form
    {
        private readonly LatestAppInstaller latest;
        private readonly string downloadDir;
        private readonly IUpdaterIntegration updaterIntegration;
        private readonly string restartApp;
        private readonly bool noPassiveMode;
        private readonly Label message_Label;
        private readonly TextBox changelog_TextBox;
        private readonly ProgressBar download_ProgressBar;
        private readonly Button download_Button;
        private readonly Button cancel_Button;
        /// <summary>
        /// Holds a client only while a download runs, so the FormClosing handler can cancel it; it
        /// is reset to null after success or failure.
        /// </summary>
        private WebClient webClient;

        private UpdaterForm(LatestAppInstaller latest, string downloadDir, IUpdaterIntegration updaterIntegration, Changelog changelog, Version appVersion, string restartApp, bool noPassiveMode)
        {
            this.latest = latest;
            this.downloadDir = downloadDir;
            this.updaterIntegration = updaterIntegration;
            this.restartApp = restartApp;
            this.noPassiveMode = noPassiveMode;

            Text = "Update";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new Size(460, 300);

            message_Label = new Label { Location = new Point(12, 12), Size = new Size(436, 36) };
            // Chooses the wording by comparing versions: latest 5.4.1 against installed 5.4.3 is
            // not greater, so the "offered in place of" text is shown.
            message_Label.Text = latest.Version > appVersion
                ? string.Format("A new version is available: {0} (installed: {1}).", latest.Version, appVersion)
                : string.Format("Version {0} is offered in place of the installed {1}.", latest.Version, appVersion);
            changelog_TextBox = new TextBox { Location = new Point(12, 52), Size = new Size(436, 170), Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
            // The installed version is passed to ToText only for an upgrade and null for a
            // downgrade. A null changelog leaves the box empty.
            changelog_TextBox.Text = changelog?.ToText(latest.Version > appVersion ? appVersion : null) ?? string.Empty;
            download_ProgressBar = new ProgressBar { Location = new Point(12, 230), Size = new Size(436, 20), Minimum = 0, Maximum = 100 };
            download_Button = new Button { Text = "Download and install", Location = new Point(212, 262), Size = new Size(140, 26) };
            // This button's DialogResult closes the dialog without touching Result, so it stays
            // UserCancelled; as CancelButton it also answers Escape.
            cancel_Button = new Button { Text = "Later", Location = new Point(358, 262), Size = new Size(90, 26), DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { message_Label, changelog_TextBox, download_ProgressBar, download_Button, cancel_Button });
            CancelButton = cancel_Button;

            download_Button.Click += Download_Button_Click;
            // Cancelling ends the awaited download with an exception, and the catch block then
            // returns early if the form is already disposed.
            FormClosing += (s, e) => webClient?.CancelAsync();
        }

        /// <summary>
        /// Default for every way of closing that is neither a started installer nor a reported
        /// error.
        /// </summary>
        public UpdateResult Result { get; private set; } = UpdateResult.UserCancelled;

        private async void Download_Button_Click(object sender, EventArgs e)
        {
            // Disabled so a second click cannot start a parallel download. It is not re-enabled,
            // because both outcomes close the dialog.
            download_Button.Enabled = false;
            try
            {
                Directory.CreateDirectory(downloadDir);
                // LocalPath drops the query, so ".../files/setup_5.4.1.exe?x=1" gives
                // "setup_5.4.1.exe". A URL ending in "/" gives an empty name, and "setup.exe" is
                // used instead.
                string fileName = Path.GetFileName(new Uri(latest.InstallerUrl).LocalPath);
                string setupPath = Path.Combine(downloadDir, string.IsNullOrEmpty(fileName) ? "setup.exe" : fileName);

                using (webClient = new WebClient())
                {
                    // Clamped because ProgressBar.Value throws outside Minimum..Maximum.
                    webClient.DownloadProgressChanged += (s, a) => download_ProgressBar.Value = Math.Max(0, Math.Min(100, a.ProgressPercentage));
                    await webClient.DownloadFileTaskAsync(new Uri(latest.InstallerUrl), setupPath);
                }
                webClient = null;

                // Checked only when the metadata gave an MD5. The comparison ignores case because
                // CalculateMD5 yields lower-case hex. On a mismatch the file is deleted and the
                // throw routes to the error path.
                if (!string.IsNullOrEmpty(latest.InstallerMD5)
                 && !string.Equals(LatestAppInstaller.CalculateMD5(setupPath), latest.InstallerMD5, StringComparison.OrdinalIgnoreCase))
                {
                    File.Delete(setupPath);
                    throw new InvalidDataException("The downloaded installer is damaged (MD5 mismatch).");
                }

                // With passive mode on and restartApp "C:\App\a.exe" this gives /passive
                // /restart="C:\App\a.exe". With passive mode off, Trim removes the leading space,
                // and with neither option the arguments are empty.
                string arguments = noPassiveMode ? string.Empty : "/passive";
                if (!string.IsNullOrEmpty(restartApp))
                    arguments += " /restart=\"" + restartApp + "\"";
                // Shell execute lets an installer that requires elevation show the UAC prompt.
                Process.Start(new ProcessStartInfo(setupPath, arguments.Trim()) { UseShellExecute = true });

                Result = UpdateResult.SetupDownloadedAndStarted;
                // Setting DialogResult closes the modal form and returns control to ShowDialog.
                DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // Cleared so the FormClosing handler does not cancel a disposed client.
                webClient = null;
                // If the form was already closed, nothing is logged or shown and Result keeps its
                // earlier value.
                if (IsDisposed) return;
                updaterIntegration?.LogError("Failed to download or start the installer!", ex);
                MessageBox.Show(this, ex.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Result = UpdateResult.Error;
                DialogResult = DialogResult.Abort;
            }
        }

        /// <summary>
        /// Result is read before the using block disposes the form. A failure while building or
        /// showing the form is logged and mapped to Error.
        /// </summary>
        public static UpdateResult ShowUpdateDownloader(LatestAppInstaller latest, string downloadDir, IUpdaterIntegration updaterIntegration, Changelog changelog, Version appVersion, string writableDir, string restartApp, bool noPassiveMode)
        {
            try
            {
                using (var form = new UpdaterForm(latest, downloadDir, updaterIntegration, changelog, appVersion, restartApp, noPassiveMode))
                {
                    form.ShowDialog();
                    return form.Result;
                }
            }
            catch (Exception ex)
            {
                updaterIntegration?.LogError("Failed to show the update dialog!", ex);
                return UpdateResult.Error;
            }
        }
    }
}
