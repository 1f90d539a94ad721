using System;

namespace Zennorio.Bluetooth.Reflection
{
    /// <summary>
    /// Process-wide settings of the Bluetooth layer: where it logs, whether every advertisement is
    /// logged, and how it runs code on the UI thread.
    /// </summary>
    public static class BluetoothSettings
    {
        public static event BluetoothLogHandler DebugLog;

        public static event BluetoothUnhandledExceptionHandler UnhandledException;

        public static bool LogAllAdvertisements { get; set; }

        /// <summary>
        /// How the Bluetooth layer runs its callbacks on the UI thread; by default they run inline.
        /// </summary>
        public static Action<Action> RunOnUIAsync { get; private set; } = action => action?.Invoke();

        public static void SetRunOnUIAsync(Action<Action> runOnUI)
        {
            RunOnUIAsync = runOnUI ?? throw new ArgumentNullException(nameof(runOnUI));
        }
    }
}
