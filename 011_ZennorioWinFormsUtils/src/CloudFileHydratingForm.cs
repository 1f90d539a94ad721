/*
 * Shows a modal progress dialog while a cloud placeholder file is downloaded through the Windows
 * Cloud Files API, and reports whether the wait ended in cancellation. The static entry point
 * checks the file state synchronously first and shows the dialog only when the file is neither
 * complete nor missing. When the form loads, a long-running background task starts an asynchronous
 * hydration and polls it every 250 ms. After a failed or incomplete attempt it re-checks the
 * placeholder state and retries, showing the provider name and retry count in the label. The UI
 * thread and the background task share the cancellation source and two interlocked flags: closing
 * early only signals cancellation, the background task closes the form itself, and WasCancelled
 * carries the outcome back to the caller.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using Vanara.PInvoke;
using static Vanara.PInvoke.CldApi;

using Zennorio.Translation3;
using Zennorio.Utils;

using DebugInfo = System.ValueTuple<string, System.Exception, string, string, int>;

namespace Zennorio.WinForms.Utils
{
    public partial class CloudFileHydratingForm : Form
    {
        /// <summary>
        /// Translation section keys used by LoadTranslations and SetCloudProviderCore; CommonTag
        /// supplies shared strings such as the Cancel caption.
        /// </summary>
        private const string PageTag = "CloudFileHydratingForm";
        private const string CommonTag = "Common";

        private readonly string filePath;
        /// <summary>
        /// May be null; DebugLog then does nothing.
        /// </summary>
        private readonly Action<DebugInfo> debugLog;

        /// <summary>
        /// Stored as an int so the background task can write it and the UI thread can read it
        /// through Interlocked; 0 means false and 1 means true.
        /// </summary>
        private int _wasCancelled = 0;

        private Task backgroundTask;
        /// <summary>
        /// Stays 0 until BackgroundWork has finished, so FormClosing blocks every close attempt
        /// until then.
        /// </summary>
        private int _canCloseForm = 0;
        /// <summary>
        /// Cached after the first non-null lookup; it stays null while the provider cannot be read,
        /// so later passes ask again.
        /// </summary>
        private string providerName = null;
        private CloudFilesApiHelper.AsyncFileHydrationCall asyncHydration = null;
        /// <summary>
        /// Set by CancelHydration so that a given hydration call is cancelled at most once, and so
        /// that CheckHydrationProgress can tell a failure caused by cancellation from a genuine
        /// error.
        /// </summary>
        private bool asyncCallCancelled = false;

        /// <summary>
        /// Used both as the pause between loop passes and as the polling period during a hydration.
        /// </summary>
        private static readonly TimeSpan CheckInterval = TimeSpan.FromMilliseconds(250);

        /// <summary>
        /// Cancelled by FormClosing on a user close, and by BackgroundWork itself once a result is
        /// final; its token drives every wait in the loop.
        /// </summary>
        private readonly CancellationTokenSource cts = new CancellationTokenSource();

        internal CloudFileHydratingForm(string filePath, Action<DebugInfo> logMethod)
        {
            this.filePath = filePath;
            this.debugLog = logMethod;
            // Controls must exist before LoadTranslations writes their texts.
            InitializeComponent();
            LoadTranslations();
        }

        /// <summary>
        /// A user close, such as the Cancel button whose DialogResult triggers Close, is refused
        /// and turned into a cancellation request. The close that BackgroundWork posts after
        /// setting CanCloseForm is allowed through.
        /// </summary>
        private void CloudFileHydratingForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.CanCloseForm)
            {
                e.Cancel = false;
            }
            else
            {
                cts.Cancel();
                e.Cancel = true;
            }
        }

        /// <summary>
        /// The caller attributes fill in the source file, member and line, and their order matches
        /// the DebugInfo tuple alias.
        /// </summary>
        private void DebugLog(string message,
            Exception exception = null,
            [CallerFilePath] string file = "",
            [CallerMemberName] string member = "",
            [CallerLineNumber] int line = 0)
        {
            this.debugLog?.Invoke(new DebugInfo(message, exception, file, member, line));
        }

        public static bool IsSupportedOS(out string osVersionInfo)
        {
            return CloudFilesApiHelper.IsSupportedOS(out osVersionInfo);
        }

        private bool WasCancelled
        {
            // CompareExchange with equal value and comparand never changes the field; it only
            // serves as an atomic read.
            get { return Interlocked.CompareExchange(ref _wasCancelled, 0, 0) != 0; }
            set { Interlocked.Exchange(ref _wasCancelled, value ? 1 : 0); }
        }

        /// <summary>
        /// Blocks the calling UI thread until the file is complete, missing or the wait is
        /// cancelled. cancelled is true for a user cancel and for a file that does not exist.
        /// </summary>
        public static void EnsureFileHydrated_CallFromUI(
            string filePath,
            Action<DebugInfo> debugLog,
            Form parentForm,
            out bool cancelled
            )
        {
            if (string.IsNullOrEmpty(filePath))
                throw new ArgumentException("Null or empty file path!");

            using (var form = new CloudFileHydratingForm(filePath, debugLog))
            {
                // A file that is already fully present, or not a cloud file, returns without ever
                // showing a window. Incomplete and Error both fall through to the dialog.
                var checkResult = form.PerformFileStateCheck(0);
                if (checkResult == CloudFilesApiHelper.HydrationCompletionOptions.Success)
                {
                    cancelled = false;
                    return;
                }
                else if (checkResult == CloudFilesApiHelper.HydrationCompletionOptions.Cancelled)
                {
                    // PerformFileStateCheck reports a missing file as Cancelled.
                    cancelled = true;
                    return;
                }

                form.DebugLog($"Showing sync dialog.");

                form.Owner = parentForm;
                form.StartPosition = FormStartPosition.CenterParent;
                // Returns only after BackgroundWork has closed the form.
                form.ShowDialog(parentForm);

                // Read after the dialog closes, so it holds the background task's final value.
                cancelled = form.WasCancelled;
            }
        }

        /// <summary>
        /// The background work starts only once the dialog is loading, so its BeginInvoke close
        /// targets a form that exists.
        /// </summary>
        private void CloudFileHydratingForm_Load(object sender, EventArgs e)
        {
            StartBackgroundTask();
            this.BringToFront();
        }

        private void StartBackgroundTask()
        {
            // LongRunning asks the default scheduler for a dedicated thread.
            // CancellationToken.None keeps the task itself from being cancelled; the loop watches
            // cts.Token instead.
            this.backgroundTask = Task.Factory.StartNew(
                () => BackgroundWork(cts.Token),
                CancellationToken.None,
                TaskCreationOptions.LongRunning,
                TaskScheduler.Default);
        }

        private bool CanCloseForm
        {
            get { return Interlocked.CompareExchange(ref _canCloseForm, 0, 0) != 0; }
            set { Interlocked.Exchange(ref _canCloseForm, value ? 1 : 0); }
        }

        /// <summary>
        /// Each pass waits, tries a hydration and polls it, then re-checks the placeholder state.
        /// Incomplete restarts the pass, Error retries the state check, and Success, Cancelled or a
        /// cancelled wait leave the loop. Whatever the outcome, the form is then allowed to close
        /// and a close is posted to the UI thread.
        /// </summary>
        private async Task BackgroundWork(CancellationToken cancellationToken)
        {
            int numSyncRetries = 0;
            try
            {
                // A wait cut short by the token ends the loop, and SleepUntilAsync has then
                // already set WasCancelled.
                while (await SleepUntilAsync(CheckInterval, cancellationToken))
                {
                    if (BeginHydration())
                    {
                        // wait until cancelled, or hydration completes
                        CloudFilesApiHelper.HydrationCompletionOptions hydrationCompletionOption;
                        do
                        {
                            if (cancellationToken.IsCancellationRequested)
                            {
                                this.WasCancelled = true;
                                CancelHydration("cancellation detected");
                                // The label's check then sees the cancelled token and leaves the
                                // loop.
                                goto FILE_STATE_CHECK;
                            }
                            await Task.Delay(CheckInterval);
                            hydrationCompletionOption = CheckHydrationProgress();
                        }
                        while (hydrationCompletionOption == CloudFilesApiHelper.HydrationCompletionOptions.Incomplete);

                        // A hydration that could not be cancelled cleanly skips straight to the
                        // retry and state-check section.
                        if (hydrationCompletionOption == CloudFilesApiHelper.HydrationCompletionOptions.Error)
                        {
                            goto END_OF_LOOP;
                        }
                        else if (hydrationCompletionOption == CloudFilesApiHelper.HydrationCompletionOptions.Success)
                        {
                            this.WasCancelled = false;
                            // Cancelling our own source makes the label below leave the loop;
                            // later waits then fail at once.
                            cts.Cancel();
                            // FILE_STATE_CHECK
                        }
                        else if (hydrationCompletionOption == CloudFilesApiHelper.HydrationCompletionOptions.Cancelled)
                        {
                            this.WasCancelled = true;
                            cts.Cancel();
                            // FILE_STATE_CHECK
                        }
                        else throw new NotImplementedException($"Invalid result: {hydrationCompletionOption}!");

// Reached only when the token is cancelled, because every path that arrives here has cancelled it
// first.
FILE_STATE_CHECK:
                        if (cancellationToken.IsCancellationRequested)
                        {
                            break;
                        }
                    }
// Also reached when BeginHydration fails, and again from an Error state check, so each state-check
// failure counts as one retry.
END_OF_LOOP:
                    ReleaseHydrationResources();
                    numSyncRetries++;

                    // re-set provider name (may be unreadable due to access/sync lock)
                    if (providerName is null)
                    {
                        providerName = GetCloudProviderName();
                    }
                    // Shows "retrying" with the count, for example "(1)" after the first failed
                    // pass.
                    SetCloudProvider(providerName, numRetries: numSyncRetries);

                    // wait & request status check
                    if (!await SleepUntilAsync(CheckInterval, cancellationToken))
                        break;

                    // obtain file sync/hydration check
                    var fileStateResult = PerformFileStateCheck(numSyncRetries);
                    // Incomplete returns to the loop head for another wait and a fresh hydration
                    // attempt.
                    if (fileStateResult == CloudFilesApiHelper.HydrationCompletionOptions.Incomplete)
                    {
                        continue;
                    }
                    else if (fileStateResult == CloudFilesApiHelper.HydrationCompletionOptions.Error)
                    {
                        // Repeats the release, retry count, wait and state check without starting
                        // a new hydration.
                        goto END_OF_LOOP;
                    }
                    else if (fileStateResult == CloudFilesApiHelper.HydrationCompletionOptions.Success)
                    {
                        this.WasCancelled = false;
                        break;
                    }
                    else if (fileStateResult == CloudFilesApiHelper.HydrationCompletionOptions.Cancelled)
                    {
                        this.WasCancelled = true;
                        break;
                    }
                    else throw new NotImplementedException($"Invalid result: {fileStateResult}!");
                }
            }
            catch (Exception ex)
            {
                ZennorioUtils.RaiseSilentErrorLog("Cloud File API unhandled exception:", exception: ex);
                DebugLog($"Act as if sync succeeded to make outer code try opening the file despite the unhandled exception.");
                // Reporting success lets the caller go ahead and try to open the file anyway.
                this.WasCancelled = false;
            }
            finally
            {
                ReleaseHydrationResources();
            }

            // Must be set before Close is posted, or FormClosing would refuse the close and cancel
            // again.
            this.CanCloseForm = true;
            WinFormsUtils.TryBeginInvoke(this, () => this.Close());
        }

        /// <summary>
        /// Returns false instead of throwing when the token is cancelled during the wait or already
        /// was. It marks the run as cancelled, because a finished hydration also cancels the token
        /// but leaves the loop through break before it reaches another wait.
        /// </summary>
        private async Task<bool> SleepUntilAsync(TimeSpan time, CancellationToken token)
        {
            try
            {
                await Task.Delay(time, token);
                return true;
            }
            catch (TaskCanceledException)
            {
                this.WasCancelled = true;
                return false;
            }
        }

        /// <summary>
        /// Maps the placeholder state to a completion option: no state gives Cancelled, an invalid
        /// state gives Error, a partial state gives Incomplete, and anything else gives Success. A
        /// thrown exception gives Error.
        /// </summary>
        private CloudFilesApiHelper.HydrationCompletionOptions PerformFileStateCheck(int numRetries)
        {
            CF_PLACEHOLDER_STATE? fileStatus;
            try
            {
                CloudFilesApiHelper.CheckFileStatus(filePath, out fileStatus);
            }
            catch (Exception ex)
            {
                ZennorioUtils.RaiseSilentErrorLog($"Cloud file status check failed!", exception: ex);
                return CloudFilesApiHelper.HydrationCompletionOptions.Error;
            }

            // The provider is looked up only for a readable, non-zero state and only while no name
            // is shown yet. It is fetched once and then reused.
            if (string.IsNullOrEmpty(providerName) && fileStatus.HasValue && !CloudFilesApiHelper.IsInvalid(fileStatus.Value) && fileStatus != 0)
            {
                if (providerName is null)
                {
                    providerName = GetCloudProviderName();
                }
                SetCloudProvider(providerName, numRetries: numRetries);
            }

            if (!fileStatus.HasValue)
            {
                DebugLog($"Cloud file status check: file does not exist (simulating cancellation to exit)");
                return CloudFilesApiHelper.HydrationCompletionOptions.Cancelled;
            }
            else if (CloudFilesApiHelper.IsInvalid(fileStatus.Value))
            {
                ZennorioUtils.RaiseSilentErrorLog($"Cloud file status check: invalid ({fileStatus})");
                return CloudFilesApiHelper.HydrationCompletionOptions.Error;
            }
            else if (CloudFilesApiHelper.IsPartial(fileStatus.Value))
            {
                DebugLog($"Cloud file status check: partial ({fileStatus})");
                return CloudFilesApiHelper.HydrationCompletionOptions.Incomplete;
            }
            else
            {
                DebugLog($"Cloud file status check: not a cloud file or fully synced ({fileStatus})");
                return CloudFilesApiHelper.HydrationCompletionOptions.Success;
            }
        }

        /// <summary>
        /// Returns null on any failure, and callers treat null as not known yet.
        /// </summary>
        private string GetCloudProviderName()
        {
            string name = null;
            try
            {
                var info = CloudFilesApiHelper.GetProviderInfo(filePath);
                name = info.ProviderName;
                DebugLog($"Provider: name=\"{info.ProviderName}\"; version=\"{info.ProviderVersion}\"; status={info.ProviderStatus}");
            }
            catch (Exception ex)
            {
                ZennorioUtils.RaiseSilentErrorLog("Failed to get provider name!", exception: ex);
            }
            return name;
        }

        /// <summary>
        /// Drops any earlier call first, so only one hydration is ever in progress. Returns false
        /// instead of throwing so the loop can go to its retry path.
        /// </summary>
        private bool BeginHydration()
        {
            ReleaseHydrationResources();
            try
            {
                this.asyncCallCancelled = false;
                this.asyncHydration = CloudFilesApiHelper.AsyncFileHydrationCall.CreateFromFile(filePath);
                this.asyncHydration.BeginHydration();
                return true;
            }
            catch (Exception ex)
            {
                ZennorioUtils.RaiseSilentErrorLog("Failed to start hydration!", exception: ex);
                return false;
            }
        }

        /// <summary>
        /// Clears the field and the cancel flag even when Dispose throws, so the next
        /// BeginHydration starts from a clean state.
        /// </summary>
        private void ReleaseHydrationResources()
        {
            try
            {
                asyncHydration?.Dispose();
            }
            catch (Exception ex)
            {
                ZennorioUtils.RaiseSilentErrorLog("Failed to release async hydration resources!", exception: ex);
            }
            asyncHydration = null;
            asyncCallCancelled = false;
        }

        /// <summary>
        /// When CheckProgress fails for the first time, the call is cancelled and Incomplete is
        /// returned so polling goes on until the cancel takes effect. A failure after cancelling
        /// releases the call and reports Error. On success the option reported by the call is
        /// passed through unchanged.
        /// </summary>
        private CloudFilesApiHelper.HydrationCompletionOptions CheckHydrationProgress()
        {
            bool result;
            int hresult;
            CloudFilesApiHelper.HydrationCompletionOptions hydrationResult;
            bool callCancelled;
            try
            {
                uint bytesCompleted;
                result = asyncHydration.CheckProgress(out bytesCompleted, out hresult, out hydrationResult);
                if (!result)
                {
                    ZennorioUtils.RaiseSilentErrorLog($"Failed to check hydration progress! ({hresult} == {CloudFilesApiHelper.ToErrorName(hresult)}; result: {hydrationResult})");
                }
            }
            catch (Exception ex)
            {
                ZennorioUtils.RaiseSilentErrorLog($"Failed to check hydration progress!", exception: ex);
                result = false;
                hydrationResult = CloudFilesApiHelper.HydrationCompletionOptions.Error;
            }

            callCancelled = this.asyncCallCancelled;
            // An exception, such as one from a call already released, also arrives here with
            // result false.
            if (!result && !callCancelled)
            {
                CancelHydration("CheckProgress error");
                return CloudFilesApiHelper.HydrationCompletionOptions.Incomplete;
            }
            else if (!result && callCancelled)
            {
                // With the resources released, the loop moves on to a fresh state check.
                DebugLog($"Releasing hydration resources as this happened after cancellation.");
                ReleaseHydrationResources();
                return CloudFilesApiHelper.HydrationCompletionOptions.Error;
            }
            else
            {
                return hydrationResult;
            }
        }

        /// <summary>
        /// Does nothing when there is no call, when it is disposed, or when it was already
        /// cancelled.
        /// </summary>
        private void CancelHydration(string source)
        {
            try
            {
                // A null call counts as disposed because of the null-coalescing default of true.
                if (asyncHydration?.IsDisposed ?? true)
                    return;
                if (asyncCallCancelled)
                    return;

                // The flag is set before BeginCancel, so even a failed cancel request is not
                // attempted a second time.
                asyncCallCancelled = true;
                int hresult;
                if (asyncHydration.BeginCancel(out hresult))
                {
                    DebugLog($"Hydration successfully cancelled. (source: {source}; {hresult} == {CloudFilesApiHelper.ToErrorName(hresult)})");
                }
                else
                {
                    ZennorioUtils.RaiseSilentErrorLog($"Failed to cancel hydration! (source: {source}; {hresult} == {CloudFilesApiHelper.ToErrorName(hresult)})");
                }
            }
            catch (ObjectDisposedException)
            {
                // swallow
            }
            catch (Exception ex)
            {
                ZennorioUtils.RaiseSilentErrorLog("Failed to cancel hydration!", exception: ex);
            }
        }

        private void LoadTranslations()
        {
            try
            {
                var tr = WinFormsUtils.Translations.CurrentAssemblyTranslations;

                this.Text = tr[PageTag, "FormTitle"];

                cancelButton.Text = tr[CommonTag, "Cancel"];

                // Fills the label with an empty provider name and the "syncing" line before any
                // lookup has run.
                SetCloudProvider(string.Empty);
            }
            catch (Exception ex)
            {
                WinFormsUtils.RaiseUnhandledException(ex);
            }
        }

        /// <summary>
        /// Before the window handle exists, the label is written directly on the current thread, as
        /// when it is called from the constructor or the first state check. Otherwise the update is
        /// posted to the UI thread, which matters for calls from the background task.
        /// </summary>
        private void SetCloudProvider(string providerName, int numRetries = 0)
        {
            if (!this.IsDisposed && !this.IsHandleCreated && !this.InvokeRequired)
            {
                SetCloudProviderCore(providerName, numRetries);
            }
            else
            {
                WinFormsUtils.TryBeginInvokeIfRequired(
                    this,
                    () => SetCloudProviderCore(providerName, numRetries));
            }
        }

        private void SetCloudProviderCore(string providerName, int numRetries)
        {
            try
            {
                var tr = WinFormsUtils.Translations.CurrentAssemblyTranslations;
                var fileName = Path.GetFileName(filePath);
                // Builds four lines: the provider, the file name without its folder, a blank line,
                // and either the syncing text or the retrying text with a count formatted
                // invariantly, such as "(3)".
                syncLabel.Text = string.Join(
                Environment.NewLine,
                    $"{tr[PageTag, "syncLabel_ProviderName"]} {providerName}",
                    $"{tr[PageTag, "syncLabel_FileName"]} {fileName}",
                    string.Empty,
                    numRetries == 0 ? tr[PageTag, "syncLabel_Syncing"] : FormattableString.Invariant($"{tr[PageTag, "syncLabel_Retrying"]} ({numRetries})")
                    );
            }
            catch (Exception ex)
            {
                WinFormsUtils.RaiseUnhandledException(ex);
            }
        }
    }
}
