using Zennorio.ArborSonic3D.Utils.Graphics.F3d;
using Zennorio.ArborSonic3D.Utils.IO.Settings;
using Zennorio.DataFlow;
using PlyDataContainer = Zennorio.F3DModel.PlyDataContainer;
using System.Runtime.CompilerServices;

namespace Zennorio
{
    public static class DebugAppSettings
    {
        private const string IsDebugTabEnabled_SettingsPath = "/LastUsedData/AppOptionsWindow/IsDebugTabEnabled";
        private const string UnlockVelocityLimits_SettingsPath = "/LastUsedData/AppOptionsWindow/UnlockVelocityLimits";

        public static bool GetIsDebugTabEnabled(IApplicationSettings appSettings)
        {
            // A missing value reads as disabled, so the debug tab is off until something writes
            // this path.
            if (appSettings.FindValue(IsDebugTabEnabled_SettingsPath) == null) return false;
            return appSettings.ReadBoolean(IsDebugTabEnabled_SettingsPath);
        }

        public static void SetIsDebugTabEnabled(IApplicationSettings appSettings, bool isEnabled)
        {
            appSettings[IsDebugTabEnabled_SettingsPath].Write(isEnabled);

            // Enabling recomputes the published value from the stored unlock flag; disabling also
            // clears that flag so it does not come back on the next enable.
            if (isEnabled) UpdateUnlockVelocityLimitsValue(appSettings);
            else
            {
                // reset the disabled options
                SetUnlockVelocityLimits(appSettings, false);
            }
        }

        // when debugging is enabled it unlocks a number of settings that should otherwise remain hidden/disabled It is up to the app to act on the changed DataProviders.
        // make sure to call Initialize to fill in the default values at application start

        private static bool GetUnlockVelocityLimits(IApplicationSettings appSettings)
        {
            // The stored flag counts only while the debug tab is enabled, so turning the tab off
            // hides it without touching storage.
            if (!GetIsDebugTabEnabled(appSettings)) return false;
            return appSettings.ReadBoolean(UnlockVelocityLimits_SettingsPath);
        }

        public static void SetUnlockVelocityLimits(IApplicationSettings appSettings, bool isUnlocked)
        {
            appSettings[UnlockVelocityLimits_SettingsPath].Write(isUnlocked);
            // Writing alone does not notify subscribers; the data provider changes only through
            // this refresh.
            UpdateUnlockVelocityLimitsValue(appSettings);
        }

        private static readonly DataInput<bool> _unlockVelocityLimits = new DataInput<bool>();
        public static IDataProvider<bool> UnlockVelocityLimits => _unlockVelocityLimits;
        private static void UpdateUnlockVelocityLimitsValue(IApplicationSettings appSettings)
        {
            _unlockVelocityLimits.Value = GetUnlockVelocityLimits(appSettings);
        }

        /// <summary>
        /// Call once at startup so UnlockVelocityLimits reflects stored settings before anything
        /// reads it.
        /// </summary>
        public static void Initialize(IApplicationSettings appSettings)
        {
            UpdateUnlockVelocityLimitsValue(appSettings);
        }

        // Whether to drop time rows when > 3 sensors are missing data for a given time.  When false the alg uses the nearest node and continues.
        // Nonexistent nodes (that don't appear in the input) will still be dropped.  Enabled by debug setting.
        private const string DiscardTimeRowWhenManySensorsMissing_SettingsPath = "/LastUsedData/AppOptionsWindow/DiscardTimeRowWhenManySensorsMissing";
        private const bool Default_DiscardTimeRowWhenManySensorsMissing = true;

        public static bool GetDiscardTimeRowWhenManySensorsMissing(IApplicationSettings appSettings)
        {
            // With the debug tab off, rows are always discarded whatever is stored.
            if (!GetIsDebugTabEnabled(appSettings)) return true;
            return appSettings.ReadBoolean(DiscardTimeRowWhenManySensorsMissing_SettingsPath, Default_DiscardTimeRowWhenManySensorsMissing);
        }

        public static void SetDiscardTimeRowWhenManySensorsMissing(IApplicationSettings appSettings, bool discard)
        {
            appSettings[DiscardTimeRowWhenManySensorsMissing_SettingsPath].Write(discard);
        }
    }
}
