/*
 * Identifies the running operating system at construction. It records the machine name, the
 * runtime's OperatingSystem value, an OSType chosen from the platform and version numbers, and the
 * WMI caption of the first Win32_OperatingSystem instance. ShortName and FullName are derived on
 * each read from Type and OS, and the comparison helpers order OS types by their enum values.
 */
using System;
using System.Management;


namespace Zennorio.ArborSonic3D.Utils.Info
{
    /// <summary>
    /// OSInfo
    /// </summary>
    class OSInfo
    {
        public OSInfo()
        {
            // MachineName is passed through FormatInfo, so a null yields the marker text rather
            // than failing in Trim.
            NetBIOSName = FormatInfo.ToString(Environment.MachineName).Trim();
            OS = Environment.OSVersion;
            
            // Get a few more details about the OS
            Type = OSType.Unknown;

            // Type keeps Unknown for any platform and version pair not listed below, such as NT
            // version 6.2 or 10.0.
            switch ( OS.Platform )
            {
                case PlatformID.Win32S:
                {
                    Type = OSType.Win32S;
                    break;
                }
                case PlatformID.Win32Windows:
                {
                    // On the Win32Windows platform only major version 4 is mapped, with minor
                    // versions 0, 10 and 90; for example, version 4.10 selects Win98.
                    if ( OS.Version.Major == 4 )
                    {
                        switch ( OS.Version.Minor )
                        {
                            case 0:
                            {
                                Type = OSType.Win95;
                                break;
                            }
                            case 10:
                            {
                                Type = OSType.Win98;
                                break;
                            }
                            case 90:
                            {
                                Type = OSType.WinME;
                                break;
                            }
                        }
                    }
                    break;
                }
                case PlatformID.Win32NT:
                {
                    // NT releases are told apart by the major version and, for 5 and 6, also the
                    // minor version. For example, 5.1 gives WinXP, 6.0 gives WinVistaOr2008 and
                    // 6.1 gives Windows7Or2008R2.
                    switch ( OS.Version.Major )
                    {
                        case 3:
                        {
                            Type = OSType.WinNT3;
                            break;
                        }
                        case 4:
                        {
                            Type = OSType.WinNT4;
                            break;
                        }
                        case 5:
                        {
                            switch ( OS.Version.Minor )
                            {
                                case 0:
                                {
                                    Type = OSType.Win2K;
                                    break;
                                }
                                case 1:
                                {
                                    Type = OSType.WinXP;
                                    break;
                                }
                                case 2:
                                {
                                    Type = OSType.Win2003;
                                    break;
                                }
                            }
                            break;
                        }
                        case 6:
                        {
                            switch ( OS.Version.Minor )
                            {
                                case 0:
                                {
                                    Type = OSType.WinVistaOr2008;
                                    break;
                                }
                                case 1:
                                {
                                    Type = OSType.Windows7Or2008R2;
                                    break;
                                }
                            }
                            break;
                        }
                    }
                    break;
                }
            }

            // Get the friendly OS type name
            using (ManagementClass osMan = new ManagementClass("Win32_OperatingSystem"))
            using (ManagementObjectCollection osInst = osMan.GetInstances())
            {
                // Only the first instance is read, and FriendlyName stays null if the query
                // returns none.
                foreach (ManagementObject i in osInst)
                {
                    FriendlyName = FormatInfo.ToString(i.Properties, "Caption").Trim();
                    i.Dispose();
                    break;
                }
            }
        }

        //--------------------------
        #region Property Accessors
        //--------------------------

        public string NetBIOSName
        {
            get;
            private set;
        }

        /// <summary>
        /// Stores the runtime's value, whose Platform and Version drive the Type mapping.
        /// </summary>
        public OperatingSystem OS
        {
            get;
            private set;
        }

        public string FullName
        {
            get
            {
                return OS.VersionString;
            }
        }

        public OSType Type
        {
            get;
            private set;
        }

        public string ShortName
        {
            get
            {
                // Computed from Type through EnumHelper on every read.
                return EnumHelper.GetDescription( Type );
            }
        }

        public string FriendlyName
        {
            get;
            private set;
        }

        #endregion

        //--------------------------------
        #region Comparison Helpers
        //--------------------------------
        
        public bool IsSameOrMoreRecentThan( OSType osType )
        {
            // These helpers compare the numeric values of OSType, so their answers depend on the
            // order in which its members are numbered. Unknown is compared by its own value like
            // any other member.
            return Type >= osType;
        }

        public bool IsMoreRecentThan( OSType osType )
        {
            // This is a strict comparison, so it returns false when Type equals osType.
            return Type > osType;
        }

        public bool IsSameOrLessRecentThan( OSType osType )
        {
            return Type <= osType;
        }

        public bool IsLessRecentThan( OSType osType )
        {
            return Type < osType;
        }

        #endregion
    }
}
