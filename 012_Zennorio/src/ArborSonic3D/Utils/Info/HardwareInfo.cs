/*
 * Collects a one-time snapshot of the machine at construction. The processor count comes from the
 * runtime; the first processor, total physical memory and every logical disk that reports free
 * space are read through WMI classes. Property values pass through FormatInfo, so unreadable
 * strings hold marker text and unreadable numbers hold -1. Partitions is filled once, and the
 * CurrentPartition and PartitionWithMostFreeSpace getters search that array on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.IO;
using Zennorio.ArborSonic3D.Utils.Validation;


namespace Zennorio.ArborSonic3D.Utils.Info
{
    /// <summary>
    /// Helper class to collect useful hardware information.
    /// </summary>
    class HardwareInfo
    {
        //---------------
        #region Helpers
        //---------------

        #region ProcessorInfo

        public class ProcessorInfo
        {
            /// <summary>
            /// Filled by the HardwareInfo constructor from the first Win32_Processor instance. A
            /// string that cannot be read holds marker text and an unreadable number holds -1.
            /// </summary>
            internal ProcessorInfo()
            {
            }

            public string ID
            {
                get;
                internal set;
            }

            public string Name
            {
                get;
                internal set;
            }

            public string Manufacturer
            {
                get;
                internal set;
            }

            public string Description
            {
                get;
                internal set;
            }

            /// <summary>
            /// Kilobytes
            /// </summary>
            public int L2CacheSize
            {
                get;
                internal set;
            }

            /// <summary>
            /// Megahertz
            /// </summary>
            public int MaxClockSpeed
            {
                get;
                internal set;
            }
        }

        #endregion

        #region PartitionInfo

        public class PartitionInfo
        {
            /// <summary>
            /// Filled only for logical disks that report FreeSpace. Sizes are in bytes, or -1 when
            /// unreadable, and ID holds the DeviceID that CurrentPartition matches against.
            /// </summary>
            internal PartitionInfo()
            {
            }

            public string ID
            {
                get;
                internal set;
            }

            public string FileSystem
            {
                get;
                internal set;
            }
            
            /// <summary>
            /// Size in bytes
            /// </summary>
            public long Size
            {
                get;
                internal set;
            }
            
            /// <summary>
            /// Size in bytes
            /// </summary>
            public long FreeSpace
            {
                get;
                internal set;
            }
        }

        #endregion
        
        #endregion

        //-----------------
        #region Construct
        //-----------------

        public HardwareInfo()
        {
            // Get information from .NET
            ProcessorCount = Environment.ProcessorCount;
            
            // CPU
            using (ManagementClass procMan = new ManagementClass("Win32_Processor"))
            using (ManagementObjectCollection procInst = procMan.GetInstances())
            {
                // Only the first instance is read before the break, so on a machine with several
                // processors only one is described. Processor stays null when the query returns
                // none.
                foreach (ManagementObject i in procInst)
                {
                    Processor = new ProcessorInfo();
                    // Trim always has a string to act on, because FormatInfo.ToString returns a
                    // marker rather than null.
                    Processor.ID = FormatInfo.ToString(i.Properties, "ProcessorId").Trim();
                    Processor.Name = FormatInfo.ToString(i.Properties, "Name").Trim();
                    Processor.Manufacturer = FormatInfo.ToString(i.Properties, "Manufacturer").Trim();
                    Processor.Description = FormatInfo.ToString(i.Properties, "Description").Trim();
                    Processor.L2CacheSize = FormatInfo.ToInt32(i.Properties, "L2CacheSize");
                    Processor.MaxClockSpeed = FormatInfo.ToInt32(i.Properties, "MaxClockSpeed");
                    i.Dispose();
                    break;
                }
            }
            
            // Memory
            using ( ManagementClass memMan = new ManagementClass("Win32_ComputerSystem") )
            using ( ManagementObjectCollection memInst = memMan.GetInstances() )
            {
                foreach (ManagementObject i in memInst)
                {
                    // Bytes taken from Win32_ComputerSystem, or -1 if the value is missing or not
                    // a number.
                    PhysicalMemoryCapacity = FormatInfo.ToInt64(i.Properties, "totalphysicalmemory");
                    i.Dispose();
                    break;
                }
            }

            // Hard drive, Network Drives (mapped)
            using (ManagementClass diskMan = new ManagementClass("Win32_LogicalDisk"))
            using (ManagementObjectCollection diskInst = diskMan.GetInstances())
            {
                // Since the collection will contains CD-Rom, DVD-Rom drives as well (and these drives don't have FreeSpace property)
                // First get the count when processing the collection first time
                List<PartitionInfo> partitions = new List<PartitionInfo>( diskInst.Count );

                // Iterate
                foreach (ManagementObject partInst in diskInst)
                {
                    object objFreeSpace;
                    // Drives whose FreeSpace is null are left out, so Partitions may be shorter
                    // than the query's count, or empty.
                    if ( ( objFreeSpace = partInst.Properties[ "FreeSpace" ].Value ) != null )
                    {
                        PartitionInfo partition = new PartitionInfo();
                        partition.FreeSpace = FormatInfo.ToInt64(partInst.Properties, "FreeSpace");
                        partition.Size = FormatInfo.ToInt64(partInst.Properties, "Size");
                        partition.ID = FormatInfo.ToString(partInst.Properties, "DeviceID").Trim();
                        partition.FileSystem = FormatInfo.ToString(partInst.Properties, "FileSystem").Trim();
                        partitions.Add(partition);
                    }

                    partInst.Dispose();
                }

                // Create the array
                Partitions = new PartitionInfo[ partitions.Count ];
                partitions.CopyTo( Partitions, 0 );
            }
        }

        #endregion

        //--------------------------
        #region Property Accessors
        //--------------------------

        public int ProcessorCount
        {
            get;
            private set;
        }

        public ProcessorInfo Processor 
        {
            get;
            private set;
        }

        /// <summary>
        /// Bytes
        /// </summary>
        public long PhysicalMemoryCapacity
        {
            get;
            private set;
        }

        /// <summary>
        /// Fixed at construction, so disks mounted later are not included.
        /// </summary>
        public PartitionInfo[] Partitions
        {
            get;
            private set;
        }

        public PartitionInfo CurrentPartition
        {
            get
            {
                // Takes the drive root of the application base directory in lower case, then drops
                // a trailing separator. For example, "C:\App\" gives "c:\" and then "c:", the form
                // it is compared against.
                string str = Path.GetPathRoot(AppDomain.CurrentDomain.BaseDirectory).ToLowerInvariant();

                if (str[str.Length - 1] == Path.DirectorySeparatorChar)
                {
                    str = str.Substring(0, str.Length - 1);
                }

                foreach (PartitionInfo partition in Partitions)
                {
                    // This is an ordinal comparison of two lower-cased strings, so drive letters
                    // match regardless of case.
                    if (String.Equals(str, partition.ID.ToLowerInvariant(), StringComparison.Ordinal))
                    {
                        return partition;
                    }
                }

                // No partition matched, for instance when the base directory's drive reported no
                // free space and was left out, so a decorated exception is thrown.
                throw CallInfo.DecorateException(new NotImplementedException("Could not locate current partition."));
            }
        }

        public PartitionInfo PartitionWithMostFreeSpace
        {
            get
            {
                // Partitions must hold at least one entry. The scan keeps the first of equal
                // maxima because it replaces only on a strictly larger FreeSpace; with 5, 9 and 9
                // GB free it returns the second partition.
                PartitionInfo freest = Partitions[ 0 ];

                for (int i = 1; i < Partitions.Length; ++i)
                {
                    if (freest.FreeSpace < Partitions[i].FreeSpace)
                    {
                        freest = Partitions[i];
                    }
                }

                return freest;
            }
        }

        #endregion
    }
}
