/*
 * Keeps two debug options in the application settings: whether the debug tab is on, and whether
 * velocity limits are unlocked. The unlock option only takes effect while the debug tab is on. Its
 * effective value is cached in a DataInput<bool> and exposed through UnlockVelocityLimits.
 * Initialize must run once to seed that cache, and each setter refreshes it after writing.
 */
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.DataFlow;

namespace Zennorio
{
    /// <summary>
    /// Helper class to read/write fields in AppOptions.FKA.
    /// </summary>
    internal static class DebugAppSettings
    {
        private const string IsDebugTabEnabled_SettingsPath = "/LastUsedData/AppOptionsWindow/IsDebugTabEnabled";
        private const string UnlockVelocityLimits_SettingsPath = "/LastUsedData/AppOptionsWindow/UnlockVelocityLimits";

        private static readonly DataInput<bool> _unlockVelocityLimits = new DataInput<bool>();

        public static bool GetIsDebugTabEnabled(IApplicationSettings appSettings)
        {
            // An absent entry counts as false, so ReadBoolean is only reached when FindValue finds
            // a stored value.
            if (appSettings.FindValue(IsDebugTabEnabled_SettingsPath, create: false) == null)
                return false;

            return appSettings.ReadBoolean(IsDebugTabEnabled_SettingsPath);
        }

        public static void SetIsDebugTabEnabled(IApplicationSettings appSettings, bool isEnabled)
        {
            appSettings[IsDebugTabEnabled_SettingsPath].Write(isEnabled);

            // Turning the tab off also writes false to the unlock path, so turning it back on
            // later starts with the limits locked.
            if (isEnabled)
                UpdateUnlockVelocityLimitsValue(appSettings);
            else
                SetUnlockVelocityLimits(appSettings, false);
        }

        private static bool GetUnlockVelocityLimits(IApplicationSettings appSettings)
        {
            //Debug tab disablovan?
            if (!GetIsDebugTabEnabled(appSettings))
                return false;

            return appSettings.ReadBoolean(UnlockVelocityLimits_SettingsPath);
        }

        public static void SetUnlockVelocityLimits(IApplicationSettings appSettings, bool isUnlocked)
        {
            appSettings[UnlockVelocityLimits_SettingsPath].Write(isUnlocked);
            // The cache is recomputed rather than set to isUnlocked, so writing true while the tab
            // is off still leaves UnlockVelocityLimits at false.
            UpdateUnlockVelocityLimitsValue(appSettings);
        }

        public static IDataProvider<bool> UnlockVelocityLimits
        {
            get
            {
                return _unlockVelocityLimits;
            }
        }

        private static void UpdateUnlockVelocityLimitsValue(IApplicationSettings appSettings)
        {
            _unlockVelocityLimits.Value = GetUnlockVelocityLimits(appSettings);
        }

        /// <summary>
        /// Until this runs, the provider holds whatever default the DataInput was created with, not
        /// the stored setting.
        /// </summary>
        public static void Initialize(IApplicationSettings appSettings)
        {
            UpdateUnlockVelocityLimitsValue(appSettings);
        }
    }
}
