/*
 * Enumerates Windows versions, each paired with a readable name in a Description attribute.
 */
using System.ComponentModel;

namespace Zennorio.ArborSonic3D.Utils.Info
{
    internal enum OSType
    {
        /// <summary>
        /// Unknown has value 0, so a default-initialized OSType reads as unknown; the other members
        /// count up from 1 to Windows7Or2008R2 at 11.
        /// </summary>
        [Description("Unknown OS")]
        Unknown,
        [Description("Windows 3.1")]
        Win32S,
        [Description("Windows 95")]
        Win95,
        [Description("Windows 98")]
        Win98,
        [Description("Windows Millenium Edition")]
        WinME,
        [Description("Windows NT 3.51")]
        WinNT3,
        [Description("Windows NT 4.0")]
        WinNT4,
        [Description("Windows 2000")]
        Win2K,
        [Description("Windows XP")]
        WinXP,
        [Description("Windows Server 2003")]
        Win2003,
        [Description("Windows Vista or Windows Server 2008")]
        WinVistaOr2008,
        [Description("Windows 7 or Windows Server 2008 R2")]
        Windows7Or2008R2,
        /// <summary>
        /// Shares value 11 with Windows7Or2008R2, so ToString and Enum.GetName may return either
        /// name for that value.
        /// </summary>
        [Description("Windows 7 or Windows Server 2008 R2")]
        LatestWindowsKnown = Windows7Or2008R2
    }
}
