/*
 * Chooses and applies a Windows GDI pixel format for OpenGL on a device context. When applying the
 * format fails, it throws an exception carrying a detailed diagnostic report. The report combines
 * display driver data from a WMI query, cached after the first attempt, with a dump of the chosen
 * format and every format the context offers. The nested Enumerator and Descriptor classes build
 * that dump. The static constructor reloads the OpenGL entry points before any member of the class
 * runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using Tao.Platform.Windows;

namespace Zennorio.View.PlatformBinding
{
    internal static class PixelFormatHelper
    {
        /// <summary>
        /// This lock guards the lazy fill of cachedVideoDriverInfo, so concurrent failures run the
        /// WMI query only once.
        /// </summary>
        private static readonly object cacheLock = new object();
        private static string cachedVideoDriverInfo = null;

        static PixelFormatHelper()
        {
            Tao.OpenGl.Gl.ReloadFunctions();
        }

        /// <summary>
        /// The request is for a double-buffered, window-drawable, OpenGL-capable RGBA format on the
        /// main plane, with 32 color bits and 32 depth bits. ChoosePixelFormat returns the index of
        /// the closest match the device offers, not necessarily an exact one.
        /// </summary>
        internal static void SetupPixelFormat(IntPtr hdc)
        {
            var pfd = new Tao.Platform.Windows.Gdi.PIXELFORMATDESCRIPTOR
            {
                nVersion = 1,
                nSize = Convert.ToInt16(Marshal.SizeOf(typeof(Tao.Platform.Windows.Gdi.PIXELFORMATDESCRIPTOR))),
                dwFlags = Gdi.PFD_DOUBLEBUFFER | Gdi.PFD_DRAW_TO_WINDOW | Gdi.PFD_SUPPORT_OPENGL,
                iPixelType = Gdi.PFD_TYPE_RGBA,
                iLayerType = Gdi.PFD_MAIN_PLANE,
                cColorBits = 32,
                cDepthBits = 32
            };

            var fmt = Gdi.ChoosePixelFormat(hdc, ref pfd);

            // Format indices start at 1, so 0 is the failure result.
            if (fmt == 0)
            {
                throw new ApplicationException(
                    string.Format("ChoosePixelFormat() failed!"), new Win32Exception(Marshal.GetLastWin32Error()));
            }

            if (!Gdi.SetPixelFormat(hdc, fmt, ref pfd))
            {
                // The report is built only on this failure path, because it enumerates every
                // format and may run a WMI query. Any exception while building it leaves details
                // empty, so the SetPixelFormat failure is still reported.
                string details;
                try
                {
                    // The filter accepts everything, so the dump lists every format the context
                    // describes successfully.
                    var enumerator = Enumerator.Enumerate(hdc, _ => true);
                    var selectedPixelFormat = enumerator.Find(fmt);
                    var sb = new System.Text.StringBuilder();
                    sb.AppendLine("Video driver(s):");
                    sb.AppendLine(GetVideoDriverInfo());
                    sb.AppendLine();
                    sb.AppendLine("Selected descriptor:");
                    sb.AppendLine();
                    // Find returns null when DescribePixelFormat failed for the chosen index, so
                    // the report then shows only the bare index.
                    if (selectedPixelFormat != null)
                        selectedPixelFormat.ToString(sb);
                    else
                        sb.Append(string.Format("pixel format index: {0}", fmt));
                    sb.AppendLine();
                    sb.AppendLine();
                    sb.AppendLine("All descriptors:");
                    foreach (var d in enumerator.GetDescriptors())
                    {
                        sb.AppendLine();
                        sb.AppendLine();
                        d.ToString(sb);
                    }
                    details = sb.ToString();
                }
                catch
                {
                    details = string.Empty;
                }

                throw new ApplicationException(
                    "SetPixelFormat() failed!" + Environment.NewLine + details, new Win32Exception(Marshal.GetLastWin32Error()));
            }
        }

        /// <summary>Gets information about the video driver(s) (thread-safe)</summary>
        private static string GetVideoDriverInfo()
        {
            lock (cacheLock)
            {
                // GetVideoDriverInfoUnchecked returns an empty string rather than null on failure.
                // A failed query is therefore cached too and is not retried.
                if (cachedVideoDriverInfo == null)
                {
                    cachedVideoDriverInfo = GetVideoDriverInfoUnchecked();
                }
                return cachedVideoDriverInfo;
            }
        }

        /// <summary>Gets information about the video driver(s)</summary>
        internal static string GetVideoDriverInfoUnchecked()
        {
            try
            {
                var sb = new System.Text.StringBuilder();
                // This queries signed display-class drivers through WMI and reads four properties
                // of each one.
                var moSearch = new ManagementObjectSearcher("SELECT DeviceName, DriverDate, DriverProviderName, DriverVersion FROM Win32_PnPSignedDriver WHERE DeviceClass = \"DISPLAY\"");
                foreach (var item in moSearch.Get())
                {
                    // A line break is added before every entry except the first, so the result has
                    // one line per display device and no trailing newline.
                    if (sb.Length != 0)
                        sb.AppendLine();
                    sb.Append(
                        string.Format("DeviceName: {0}; ", item["DeviceName"]) +
                        string.Format("DriverDate: {0}; ", item["DriverDate"]) +
                        string.Format("DriverProviderName: {0}; ", item["DriverProviderName"]) +
                        string.Format("DriverVersion: {0}", item["DriverVersion"])
                    );
                }
                return sb.ToString();
            }
            catch
            {
                // Any failure, including a missing WMI service or missing access, yields an empty
                // string so that callers can always append the result.
                return string.Empty;
            }
        }

        /// <summary>
        /// Collects the pixel formats of a device context, with their 1-based GDI indices, for the
        /// failure report. Instances are created only through Enumerate.
        /// </summary>
        private class Enumerator
        {
            private readonly System.Collections.Generic.List<Descriptor> formats;
            private Enumerator()
            {
                formats = new System.Collections.Generic.List<Descriptor>();
            }

            internal static Enumerator Enumerate(IntPtr hdc, Func<Tao.Platform.Windows.Gdi.PIXELFORMATDESCRIPTOR, bool> isValid)
            {
                var enumerator = new Enumerator();
                // With a null buffer, DescribePixelFormat only returns the highest pixel format
                // index for the context. The loop below therefore runs from 1 through that value
                // inclusive.
                var cnt = DescribePixelFormat(hdc, 1, 0, IntPtr.Zero);
                var pfd = default(Tao.Platform.Windows.Gdi.PIXELFORMATDESCRIPTOR);
                for (int i = 1; i < cnt + 1; i++)
                {
                    // Indices for which the call returns 0 are skipped, so the list can have gaps
                    // in its indices.
                    if (DescribePixelFormat(hdc, i, (uint)Marshal.SizeOf(pfd), ref pfd) > 0)
                    {
                        if (isValid(pfd))
                            enumerator.formats.Add(new Descriptor(i, pfd));
                    }
                }
                return enumerator;
            }

            internal Descriptor Find(int pixelFormatIndex)
            {
                // This returns null when no collected descriptor has the index.
                return formats.FirstOrDefault(d => d.PixelFormatIndex == pixelFormatIndex);
            }

            internal int Count => formats.Count;

            internal Descriptor[] GetDescriptors()
            {
                // This returns a copy, so callers cannot change the collected list.
                return formats.ToArray();
            }

            internal class Descriptor
            {
                /// <summary>
                /// Every public static int field of Gdi whose name starts with "PFD_"
                /// (case-insensitive), read by reflection. It is the symbol table GetFlagsString
                /// uses to turn dwFlags into names.
                /// </summary>
                private static readonly System.Collections.Generic.KeyValuePair<string, int>[] allFlags;
                /// <summary>
                /// This is not readonly because SetPixelFormat passes it by ref, and C# rejects ref
                /// passing of a readonly field outside a constructor.
                /// </summary>
                private Tao.Platform.Windows.Gdi.PIXELFORMATDESCRIPTOR descriptor;

                static Descriptor()
                {
                    try
                    {
                        var fields = typeof(Tao.Platform.Windows.Gdi).GetFields(BindingFlags.Static | BindingFlags.Public);
                        allFlags = fields
                            .Where(f => f.Name.StartsWith("PFD_", StringComparison.OrdinalIgnoreCase))
                            .Where(f => f.FieldType == typeof(int))
                            .Select(f => new KeyValuePair<string, int>(f.Name, (int)f.GetValue(null)))
                            .ToArray();
                    }
                    catch
                    {
                        // If reflection fails, the table is left empty. GetFlagsString then
                        // returns an empty string instead of the static constructor throwing.
                        allFlags = new KeyValuePair<string, int>[0];
                    }
                }

                internal Descriptor(int index, Tao.Platform.Windows.Gdi.PIXELFORMATDESCRIPTOR pfd)
                {
                    PixelFormatIndex = index;
                    descriptor = pfd;
                }

                internal int PixelFormatIndex { get; }

                internal Tao.Platform.Windows.Gdi.PIXELFORMATDESCRIPTOR PixelFormatDescriptor => descriptor;

                private static bool HasFlag(int flags, int flagToCheck)
                {
                    // This is true only when every bit of flagToCheck is set in flags. A constant
                    // whose value is 0 therefore always counts as present.
                    return (flags & flagToCheck) == flagToCheck;
                }

                /// <summary>
                /// Lists, in table order, the names of every matching constant, joined by " | ". If
                /// none match, the result is an empty string.
                /// </summary>
                internal string GetFlagsString()
                {
                    var sb = new System.Text.StringBuilder();
                    var attrib = PixelFormatDescriptor.dwFlags;
                    foreach (var flag in allFlags)
                    {
                        if (HasFlag(attrib, flag.Value))
                        {
                            if (sb.Length != 0)
                                sb.Append(" | ");
                            sb.Append(flag.Key);
                        }
                    }
                    return sb.ToString();
                }

                /// <summary>
                /// Applies this descriptor's own index and contents to the context, throwing with
                /// the Win32 error if GDI refuses.
                /// </summary>
                internal void SetPixelFormat(IntPtr hdc)
                {
                    if (!Gdi.SetPixelFormat(hdc, PixelFormatIndex, ref descriptor))
                    {
                        throw new ApplicationException(
                            "SetPixelFormat() failed!", new Win32Exception(Marshal.GetLastWin32Error()));
                    }
                }

                public override string ToString()
                {
                    var sb = new System.Text.StringBuilder();
                    ToString(sb);
                    return sb.ToString();
                }

                /// <summary>
                /// Writes one "name: value" line per descriptor field, formatted with the invariant
                /// culture. dwFlags appears twice: first as a number, then as symbolic names. The
                /// last line has no newline, so the caller controls the separation between
                /// descriptors.
                /// </summary>
                public void ToString(System.Text.StringBuilder sb)
                {
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "PixelFormatIndex: {0}", PixelFormatIndex));
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "bReserved: {0}", PixelFormatDescriptor.bReserved));
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "cAccumAlphaBits: {0}", PixelFormatDescriptor.cAccumAlphaBits));
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "cAccumBits: {0}", PixelFormatDescriptor.cAccumBits));
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "cAccumBlueBits: {0}", PixelFormatDescriptor.cAccumBlueBits));
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "cAccumGreenBits: {0}", PixelFormatDescriptor.cAccumGreenBits));
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "cAccumRedBits: {0}", PixelFormatDescriptor.cAccumRedBits));
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "cAlphaBits: {0}", PixelFormatDescriptor.cAlphaBits));
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "cAlphaShift: {0}", PixelFormatDescriptor.cAlphaShift));
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "cAuxBuffers: {0}", PixelFormatDescriptor.cAuxBuffers));
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "cBlueBits: {0}", PixelFormatDescriptor.cBlueBits));
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "cBlueShift: {0}", PixelFormatDescriptor.cBlueShift));
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "cColorBits: {0}", PixelFormatDescriptor.cColorBits));
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "cDepthBits: {0}", PixelFormatDescriptor.cDepthBits));
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "cGreenBits: {0}", PixelFormatDescriptor.cGreenBits));
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "cGreenShift: {0}", PixelFormatDescriptor.cGreenShift));
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "cRedBits: {0}", PixelFormatDescriptor.cRedBits));
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "cRedShift: {0}", PixelFormatDescriptor.cRedShift));
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "cStencilBits: {0}", PixelFormatDescriptor.cStencilBits));
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "dwDamageMask: {0}", PixelFormatDescriptor.dwDamageMask));
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "dwFlags: {0}", PixelFormatDescriptor.dwFlags));
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "dwFlags: {0}", GetFlagsString()));
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "dwLayerMask: {0}", PixelFormatDescriptor.dwLayerMask));
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "dwVisibleMask: {0}", PixelFormatDescriptor.dwVisibleMask));
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "iLayerType: {0}", PixelFormatDescriptor.iLayerType));
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "iPixelType: {0}", PixelFormatDescriptor.iPixelType));
                    sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "nSize: {0}", PixelFormatDescriptor.nSize));
                    sb.Append(string.Format(CultureInfo.InvariantCulture, "nVersion: {0}", PixelFormatDescriptor.nVersion));
                }
            }

            /// <summary>
            /// The ref overload fills a descriptor for one index.
            /// </summary>
            [DllImport("gdi32.dll", EntryPoint = "DescribePixelFormat")]
            private static extern int DescribePixelFormat(IntPtr hdc, int iPixelFormat, uint nBytes, ref Tao.Platform.Windows.Gdi.PIXELFORMATDESCRIPTOR ppf);

            /// <summary>
            /// This overload takes a raw pointer so that Enumerate can pass IntPtr.Zero and get
            /// only the format count.
            /// </summary>
            [DllImport("gdi32.dll", EntryPoint = "DescribePixelFormat")]
            private static extern int DescribePixelFormat(IntPtr hdc, int iPixelFormat, uint nBytes, IntPtr intPtr);
        }
    }
}
