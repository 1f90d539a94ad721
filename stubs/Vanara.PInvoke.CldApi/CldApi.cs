// Stand-in for Vanara.PInvoke.CldApi, the P/Invoke package of the Windows Cloud Files API
// (cldapi.dll), which is not served. Only the placeholder state flags that the code uses, with
// the values of the Windows API.
using System;

namespace Vanara.PInvoke
{
    public static partial class CldApi
    {
        /// <summary>
        /// The placeholder states of a file (CF_PLACEHOLDER_STATE of the Windows API).
        /// </summary>
        [Flags]
        public enum CF_PLACEHOLDER_STATE : uint
        {
            CF_PLACEHOLDER_STATE_NO_STATES = 0x00000000,
            CF_PLACEHOLDER_STATE_PLACEHOLDER = 0x00000001,
            CF_PLACEHOLDER_STATE_SYNC_ROOT = 0x00000002,
            CF_PLACEHOLDER_STATE_ESSENTIAL_PROP_PRESENT = 0x00000004,
            CF_PLACEHOLDER_STATE_IN_SYNC = 0x00000008,
            CF_PLACEHOLDER_STATE_PARTIAL = 0x00000010,
            CF_PLACEHOLDER_STATE_PARTIALLY_ON_DISK = 0x00000020,
            CF_PLACEHOLDER_STATE_INVALID = 0xffffffff,
        }
    }
}
