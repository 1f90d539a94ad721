using System.ComponentModel;

namespace Zennorio.ArborSonic3D.Utils.Info
{
    /// <summary>
    /// OS type.
    /// </summary>
    public enum OSType
    {
        /// <summary>
        /// Unknown OS.
        /// </summary>
        [Description( "Unknown OS" )]
        Unknown = 0,
        /// <summary>
        /// Windows 3.1
        /// </summary>
        [Description( "Windows 3.1" )]
        Win32S = 1,
        /// <summary>
        /// Windows 95
        /// </summary>
        [Description( "Windows 95" )]
        Win95 = 2,
        /// <summary>
        /// Windows 98
        /// </summary>
        [Description( "Windows 98" )]
        Win98 = 3,
        /// <summary>
        /// Windows Millenium Edition
        /// </summary>
        [Description( "Windows Millenium Edition" )]
        WinME = 4,
        /// <summary>
        /// Windows NT 3.5
        /// </summary>
        [Description( "Windows NT 3.51" )]
        WinNT3 = 5,
        /// <summary>
        /// Windows NT 4.0
        /// </summary>
        [Description( "Windows NT 4.0" )]
        WinNT4 = 6,
        /// <summary>
        /// Windows 2000
        /// </summary>
        [Description( "Windows 2000" )]
        Win2K = 7,
        /// <summary>
        /// Windows XP
        /// </summary>
        [Description( "Windows XP" )]
        WinXP = 8,
        /// <summary>
        /// Windows Server 2003
        /// </summary>
        [Description( "Windows Server 2003" )]
        Win2003 = 9,
        /// <summary>
        /// Windows Vista or Windows Server 2008
        /// </summary>
        [Description( "Windows Vista or Windows Server 2008" )]
        WinVistaOr2008 = 10,
        /// <summary>
        /// Windows 7 or Windows Server 2008 R2
        /// </summary>
        [Description( "Windows 7 or Windows Server 2008 R2" )]
        Windows7Or2008R2 = 11,
        /// <summary>
        /// Windows 7 or Windows Server 2008 R2
        /// </summary>
        [Description("Windows 7 or Windows Server 2008 R2")]
        LatestWindowsKnown = 11
    }
}
