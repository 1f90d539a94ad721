/*
 * Shared WinForms helpers. It loads this assembly's translations and passes language changes on to
 * a normal event and to weakly held handlers. It sends exceptions to an UnhandledException event
 * together with caller info. It posts delegates to a control's UI thread and drops them quietly
 * when the control is gone or has no handle. It also holds process-wide display settings: a
 * DPI-awareness request that must come before Application.Run, a default AutoScale pair that forms
 * copy in, and removal of a per-user compatibility flag from the registry.
 */
using Zennorio.Translation3;
using Zennorio.Utils;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO.Ports;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;

namespace Zennorio.WinForms.Utils
{
    internal static class WinFormsUtils
    {
        #region Language changed handlers
        /// <summary>
        /// Handlers are held through WeakReference, so registering does not keep a form alive. Dead
        /// entries are removed only when a language change is dispatched. The list object is also
        /// the lock for Register and for dispatch.
        /// </summary>
        static readonly List<WeakReference<IWeakLanguageChangedHandler>> weakLanguageChangedHandlers =
            new List<WeakReference<IWeakLanguageChangedHandler>>();
        #endregion

        static WinFormsUtils()
        {
            // Loads the embedded translations.csv resource of this assembly and passes
            // OnLanguageChanged as its change callback before any language is set.
            Translations = AssemblyTranslations.FromEmbeddedTranslations(typeof(WinFormsUtils).Assembly, "Zennorio.WinForms.Utils.translations.csv", OnLanguageChanged);
            // The app language starts as the current thread's culture.
            Translations.SetAppLanguage(CultureInfo.CurrentCulture);
        }

        public static AssemblyTranslations Translations { get; }
        internal static CultureInfo CurrentLanguage => Translations.CurrentAssemblyLanguage;

        /// <summary>
        /// Runs the strong LanguageChanged event first, then the weak handlers. If a
        /// LanguageChanged subscriber throws, the weak handlers are skipped for that change, and
        /// the exception goes to RaiseUnhandledException instead of back into the translation code.
        /// </summary>
        private static void OnLanguageChanged(TranslationDictionary translations)
        {
            try
            {
                LanguageChanged?.Invoke();
                InvokeWeakLanguageChangedHandlers();
            }
            catch (Exception ex)
            {
                RaiseUnhandledException(ex);
            }
        }

        public static CultureInfo NumberCulture
        {
            get
            {
                return CultureInfo.CurrentCulture;
            }
        }

        public static event Action LanguageChanged;

        #region Weak ref stuff
        /// <summary>
        /// Registering the same handler twice makes it run twice per change. A Register call made
        /// from inside a handler on the dispatch thread passes the reentrant lock, and because the
        /// loop rereads Count, the new handler is called in that same pass.
        /// </summary>
        public static void Register(IWeakLanguageChangedHandler handler)
        {
            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            lock (weakLanguageChangedHandlers)
            {
                weakLanguageChangedHandlers.Add(new WeakReference<IWeakLanguageChangedHandler>(handler));
            }
        }

        public interface IWeakLanguageChangedHandler
        {
            void OnLanguageChanged();
        }

        /// <summary>
        /// Handler code runs while the list lock is held, so a Register call from another thread
        /// waits until dispatch ends. The index advances only after a live handler runs, because
        /// after RemoveAt the same index holds the next entry. Example: [dead, A, dead] removes
        /// index 0, calls A at index 0, then removes index 1, leaving [A].
        /// </summary>
        private static void InvokeWeakLanguageChangedHandlers()
        {
            lock (weakLanguageChangedHandlers)
            {
                //call each handler if alive, clean up collected ones
                for (int i = 0; i < weakLanguageChangedHandlers.Count;)
                {
                    var weakHandler = weakLanguageChangedHandlers[i];

                    if (!weakHandler.TryGetTarget(out var handler))
                    {
                        // Handler was garbage collected, remove it
                        weakLanguageChangedHandlers.RemoveAt(i);
                        continue;
                    }

                    handler.OnLanguageChanged();
                    i++;
                }
            }
        }
        #endregion

        public static event Action<(Exception ex, string file, string member, int line)> UnhandledException;
        /// <summary>
        /// The caller attributes let the compiler fill in file, member and line at the call site,
        /// so callers pass only the exception. A null exception is ignored. If a subscriber throws,
        /// an attached debugger breaks, the second exception is logged silently, and it is not
        /// rethrown.
        /// </summary>
        internal static void RaiseUnhandledException(Exception exception, [CallerFilePath] string file = "", [CallerMemberName] string member = "", [CallerLineNumber] int line = 0)
        {
            if (exception == null)
                return;

            try
            {
                UnhandledException?.Invoke((exception, file, member, line));
            }
            catch (Exception ex2)
            {
                if (System.Diagnostics.Debugger.IsAttached)
                    System.Diagnostics.Debugger.Break();
                Zennorio.Utils.ZennorioUtils.RaiseSilentErrorLog("Failed to raise UnhandledException event!", ex2);
            }
        }

        /// <summary>
        /// Picks the first form, in Application.OpenForms order, that has no owner, has a created
        /// handle and is not disposed. Returns null when no form qualifies, or after logging when
        /// the lookup throws.
        /// </summary>
        public static Form FindMainForm()
        {
            try
            {
                var form = (from f in System.Windows.Forms.Application.OpenForms.OfType<Form>() where f.Owner == null && f.IsHandleCreated && !f.IsDisposed select f).FirstOrDefault();
                return form;
            }
            catch (Exception ex)
            {
                ZennorioUtils.RaiseSilentErrorLog("Failed to find main form!", ex);
                return null;
            }
        }



        /// <summary>
        /// On success, Environment.Exit ends the process with the given code (1 by default) and
        /// does not return. An exception from it, for example when the caller lacks permission, is
        /// logged and the method returns.
        /// </summary>
        public static void KillCurrentApplication(int exitCode = 1)
        {
            try
            {
                Environment.Exit(exitCode);
            }
            catch (Exception ex)
            {
                ZennorioUtils.RaiseSilentErrorLog("Failed to kill application!", ex);
                //ignored, best effort
            }
        }

        /// <summary>
        /// Always posts, even when already on the UI thread. The control checks run twice: once on
        /// the calling thread before BeginInvoke, which needs a handle, and again inside the posted
        /// delegate on the UI thread, since the control may have been disposed while the call
        /// waited in the queue.
        /// </summary>
        public static void TryBeginInvoke(Control control, Action guiAction, bool delayUntilHandleCreated = false)
        {
            if (guiAction == null)
                return;

            TryInvokeDelegate_CallFromUI(control, () =>
            {
                //if handle not created, Control.BeginInvoke will throw System.InvalidOperationException("Invoke or BeginInvoke cannot be called on a control until the window handle has been created.")
                control.BeginInvoke(new Action(() => TryInvokeDelegate_CallFromUI(control, guiAction, delayUntilHandleCreated)));
            },
            delayUntilHandleCreated);
        }

        /// <summary>
        /// Runs guiAction synchronously. It runs inline when the calling thread owns the handle;
        /// otherwise Control.Invoke blocks the caller until the UI thread has run it. The UI-thread
        /// side repeats the disposal and handle checks before running the action.
        /// </summary>
        public static void TryInvoke(Control control, Action guiAction, bool delayUntilHandleCreated = false)
        {
            if (guiAction == null)
                return;

            TryInvokeDelegate_CallFromUI(control, () =>
            {
                if (!control.InvokeRequired) //invokes immediately (no BeginInvoke, safe if handle not created, UB?)
                {
                    guiAction();
                    return;
                }

                //if handle not created, Control.BeginInvoke will throw System.InvalidOperationException("Invoke or BeginInvoke cannot be called on a control until the window handle has been created.")
                control.Invoke(new Action(() => TryInvokeDelegate_CallFromUI(control, guiAction, delayUntilHandleCreated)));
            },
            delayUntilHandleCreated);
        }

        /// <summary>
        /// Extension form that runs guiAction inline when already on the control's thread and posts
        /// it with BeginInvoke otherwise, so the caller never waits for it. The posted delegate
        /// checks the control again on the UI thread.
        /// </summary>
        public static void TryBeginInvokeIfRequired(this Control control, Action guiAction, bool delayUntilHandleCreated = false)
        {
            if (guiAction == null)
                return;

            TryInvokeDelegate_CallFromUI(control, () =>
            {
                if (control.InvokeRequired)
                {
                    //if handle not created, Control.BeginInvoke will throw System.InvalidOperationException("Invoke or BeginInvoke cannot be called on a control until the window handle has been created.")
                    control.BeginInvoke(new Action(() => TryInvokeDelegate_CallFromUI(control, guiAction, delayUntilHandleCreated)));
                }
                else
                {
                    guiAction();
                }
            },
            delayUntilHandleCreated);
        }

        private const bool DefaultDelayUntilHandleCreated = false;
        /// <summary>
        /// Guard shared by the helpers above. It does nothing for a null control, a null action or
        /// a disposed control, and drops the action when the handle is missing and
        /// delayUntilHandleCreated is false; otherwise it runs the action. ObjectDisposedException
        /// and InvalidOperationException are swallowed, including ones thrown by guiAction itself,
        /// so a control torn down between the checks and the call ends quietly.
        /// </summary>
        private static void TryInvokeDelegate_CallFromUI(Control control, Action guiAction, bool delayUntilHandleCreated)
        {
            try
            {
                if (control == null || guiAction == null)
                    return;

                if (control.IsDisposed)
                    return;

                if (!control.IsHandleCreated && !delayUntilHandleCreated)
                    return;

                // Defers the action by subscribing to HandleCreated and calling this method again
                // with the delay turned off. The subscription stays in place; because the captured
                // guiAction is cleared after the first run, any later HandleCreated, such as after
                // the handle is recreated, hits the null check and does nothing.
                if (!control.IsHandleCreated && delayUntilHandleCreated)
                {
                    control.HandleCreated += (s, e) =>
                    {
                        TryInvokeDelegate_CallFromUI(control, guiAction, false);
                        guiAction = null; //free resources
                    };
                    return;
                }

                guiAction();
                return;

            }
            catch (ObjectDisposedException)
            {
                return;
            }
            catch (InvalidOperationException)
            {
                return;
            }
        }

        /// <summary>
        /// Must be called before Application.Run(...)!
        /// </summary>
        public static void TryRequestPixelScaling()
        {
            //https://learn.microsoft.com/en-us/windows/win32/api/shellscalingapi/ne-shellscalingapi-process_dpi_awareness
            try
            {
                // PrelinkAll resolves the shcore.dll import up front, so a system without that
                // library or entry point fails here and lands in the catch rather than at the
                // call.
                Marshal.PrelinkAll(typeof(DpiPInvoke));
                // 0 is the process-DPI-unaware value of PROCESS_DPI_AWARENESS, which leaves the
                // scaling of windows to Windows. Awareness can be set only once per process, which
                // is why this must run before any window exists.
                DpiPInvoke.SetProcessDpiAwareness(0);
            }
            catch (Exception ex)
            {
                //intentional error suppression, best effort only
                ZennorioUtils.RaiseSilentErrorLog("Failed to set pixel scaling!", ex);
            }
        }

        internal class DpiPInvoke
        {
            //https://www.pinvoke.net/default.aspx/shcore.setprocessdpiawareness
            [DllImport("shcore.dll")]
            internal static extern int SetProcessDpiAwareness(int PROCESS_DPI_AWARENESS);
        }

        #region Default AutoScale
        /// <summary>
        /// Holds an immutable Tuple, so mode and dimensions are always published and read as one
        /// pair. Null means no default has been set.
        /// </summary>
        private static Tuple<AutoScaleMode, SizeF> _defaultAutoScale = default; //can be set, gettable from multiple threads, keep thread safe

        private static Tuple<AutoScaleMode, SizeF> DefaultAutoScale
        {
            get
            {
                // CompareExchange with null for both values never changes the field and returns it
                // with a full memory barrier, which gives a fenced read.
                return Interlocked.CompareExchange(ref _defaultAutoScale, null, null);
            }
            set
            {
                Interlocked.Exchange(ref _defaultAutoScale, value);
            }
        }

        public static void SetDefaultAutoScale(AutoScaleMode mode, SizeF dimensions)
        {
            DefaultAutoScale = Tuple.Create(mode, dimensions);
        }


        /// <summary>
        /// Copies the stored pair onto the control and returns true. Returns false for a null
        /// control or while no default has been set. Reading the property once into a local keeps
        /// both values from the same pair, even if another thread replaces it meanwhile.
        /// </summary>
        public static bool TryApplyDefaultAutoScale(ContainerControl control)
        {
            if (control == null)
                return false;

            var localStored = DefaultAutoScale;
            if (localStored == null)
                return false;

            control.AutoScaleMode = localStored.Item1;
            control.AutoScaleDimensions = localStored.Item2;
            return true;
        }
        #endregion

        //disable high DPI setting per single application
        public static bool TryRemoveAppCompatFlag_ApplicationDpiScaling(string exePath)
        {
            return TryRemoveAppCompatFlag(exePath, "HIGHDPIAWARE");
        }

        /// <summary>
        /// Opens the per-user AppCompatFlags\Layers key with write access. There, each value name
        /// is an executable path and its data is a space-separated flag list. Returns false when
        /// the key or value is missing or nothing was removed, and true after writing the shorter
        /// list. A value that is not a string raises FormatException.
        /// </summary>
        public static bool TryRemoveAppCompatFlag(string exePath, string flag)
        {
            var subKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion\AppCompatFlags\Layers", Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree);

            if (subKey == null)
                return false;

            using (subKey)
            {
                var existingValue = subKey.GetValue(exePath);
                if (existingValue == null)
                    return false;

                if (existingValue is not string exsitingString)
                {
                    throw new FormatException("Unexpected value type! (" + existingValue?.GetType()?.FullName + ")");
                }

                var newString = RemoveFromStringArray(exsitingString, flag);
                if (newString == exsitingString)
                    return false;

                // If the flag was the only entry, an empty string is written and the value itself
                // is kept.
                subKey.SetValue(exePath, newString, Microsoft.Win32.RegistryValueKind.String);
                return true;
            }

            // Splits on spaces, dropping empty entries, and removes every entry equal to remove by
            // ordinal, case-sensitive comparison. Example: "A HIGHDPIAWARE B" gives "A B", while
            // "highdpiaware" would stay. Null, empty or whitespace-only input comes back
            // unchanged, which the caller reports as no change.
            static string RemoveFromStringArray(string rawArray, string remove)
            {
                if (string.IsNullOrWhiteSpace(rawArray))
                    return rawArray;

                var array = rawArray.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                var result = string.Join(" ", array.Where(item => !string.Equals(item, remove, StringComparison.Ordinal)));
                return result;
            }
        }
    }
}
