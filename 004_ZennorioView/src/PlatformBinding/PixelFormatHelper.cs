/*
 * Picks and sets an OpenGL-capable pixel format on a window's device context and logs readable
 * details of formats that were already set or could not be applied. SetupPixelFormat is the entry
 * point. It leaves an existing format alone; otherwise it requests a double-buffered 32-bit RGBA
 * format with 32 depth bits, then with 24, and throws if neither can be set. The static
 * constructor uses reflection to build a table of the Gdi PFD_ constants, which the logging uses
 * to turn a dwFlags value into names.
 */
using Zennorio.Log;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Tao.Platform.Windows;

namespace Zennorio.View.PlatformBinding
{
    internal static class PixelFormatHelper
    {
        [DllImport("gdi32.dll", SetLastError = true)]
        private static extern int GetPixelFormat(IntPtr hdc);

        [DllImport("gdi32.dll", SetLastError = true)]
        private static extern int DescribePixelFormat(IntPtr hdc, int iPixelFormat, uint nBytes, ref Gdi.PIXELFORMATDESCRIPTOR ppfd);

        /// <summary>
        /// Runs once before any member is used, so the flag table is ready before the first log
        /// call, and Gl.ReloadFunctions is called at that point.
        /// </summary>
        static PixelFormatHelper()
        {
            allFlags = GetAllPixelFormatFlags();

            Gl.ReloadFunctions();
        }

        internal static void SetupPixelFormat(IntPtr hDC)
        {
            int existingIndex = GetPixelFormat(hDC);
            // A window's pixel format can be set only once, so an existing format (index above
            // zero) is kept and logged, and the method returns without error.
            if (existingIndex > 0)
            {
                FLog.Warn($"Pixel format could not be set: it was already set (pixel format index: {existingIndex})");

                TryLogPixelFormatDetails(hDC, existingIndex);

                return;
            }

            // 32 depth bits are tried before 24; only success matters, so the filled descriptor is
            // discarded.
            if (ChooseCompatiblePixelFormat(hDC, 32, out Gdi.PIXELFORMATDESCRIPTOR _))
            {
                return;
            }

            if (ChooseCompatiblePixelFormat(hDC, 24, out Gdi.PIXELFORMATDESCRIPTOR _))
            {
                return;
            }

            // Reached only when both attempts fail; ControlRenderTarget's setup catch receives
            // this.
            throw new Exception("Failed to set (hardware) pixel format!");
        }

        private static void TryLogPixelFormatDetails(IntPtr hDC, int pixelFormatIndex)
        {
            // Diagnostic only: any failure, including DescribePixelFormat returning 0, is caught
            // and logged as a warning and never interrupts setup.
            try
            {
                var pfd = new Gdi.PIXELFORMATDESCRIPTOR();
                pfd.nVersion = 1;
                // nSize holds the struct's marshalled size and is also passed as the byte count.
                pfd.nSize = Convert.ToInt16(Marshal.SizeOf(typeof(Gdi.PIXELFORMATDESCRIPTOR)));
                int result = DescribePixelFormat(hDC, pixelFormatIndex, (uint)pfd.nSize, ref pfd);
                if (result == 0)
                {
                    throw new Exception("DescribePixelFormat failed!", new Win32Exception());
                }

                var sb = new StringBuilder();
                ToString(sb, in pfd);

                FLog.Warn("Pixel format:" + Environment.NewLine + sb.ToString());
            }
            catch (Exception err)
            {
                FLog.Warn("Failed to log pixel format details!", err);
            }
        }

        private static bool ChooseCompatiblePixelFormat(IntPtr hDC, byte depthBits, out Gdi.PIXELFORMATDESCRIPTOR pfd)
        {
            pfd = new Gdi.PIXELFORMATDESCRIPTOR();
            pfd.nVersion = 1;
            pfd.nSize = Convert.ToInt16(Marshal.SizeOf(typeof(Gdi.PIXELFORMATDESCRIPTOR)));
            // Window-drawable, double-buffered, OpenGL-capable, RGBA, main plane, 32 color bits;
            // only the depth bits differ between attempts.
            pfd.dwFlags = Gdi.PFD_DRAW_TO_WINDOW | Gdi.PFD_DOUBLEBUFFER | Gdi.PFD_SUPPORT_OPENGL;
            pfd.iPixelType = Gdi.PFD_TYPE_RGBA;
            pfd.iLayerType = Gdi.PFD_MAIN_PLANE;
            pfd.cColorBits = 32;
            pfd.cDepthBits = depthBits;

            // ChoosePixelFormat returns the index of the closest format the device offers, not
            // necessarily an exact match, or 0 on failure.
            int choosenFormat = Gdi.ChoosePixelFormat(hDC, ref pfd);
            if (choosenFormat == 0)
            {
                FLog.Warn($"ChoosePixelFormat failed with dept bits == {depthBits}!", new Win32Exception());

                return false;
            }

            // Choosing only finds an index; SetPixelFormat applies it, and on failure the rejected
            // format's details are logged before returning false.
            if (!Gdi.SetPixelFormat(hDC, choosenFormat, ref pfd))
            {
                FLog.Warn("SetPixelFormat failed!", new Win32Exception());
                TryLogPixelFormatDetails(hDC, choosenFormat);

                return false;
            }

            return true;
        }

        private static void ToString(StringBuilder sb, in Gdi.PIXELFORMATDESCRIPTOR PixelFormatDescriptor)
        {
            // Every field goes on its own line with invariant formatting; dwFlags appears twice,
            // as a number and as decoded names, and the last line has no trailing newline.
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
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "dwFlags: {0}", GetFlagsString(in PixelFormatDescriptor)));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "dwLayerMask: {0}", PixelFormatDescriptor.dwLayerMask));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "dwVisibleMask: {0}", PixelFormatDescriptor.dwVisibleMask));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "iLayerType: {0}", PixelFormatDescriptor.iLayerType));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "iPixelType: {0}", PixelFormatDescriptor.iPixelType));
            sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "nSize: {0}", PixelFormatDescriptor.nSize));
            sb.Append(string.Format(CultureInfo.InvariantCulture, "nVersion: {0}", PixelFormatDescriptor.nVersion));
        }

        private static readonly KeyValuePair<string, int>[] allFlags;

        private static KeyValuePair<string, int>[] GetAllPixelFormatFlags()
        {
            try
            {
                // Public static int constants of Gdi whose names start with PFD_ in any letter
                // case; their reflection order becomes the order of names in decoded strings.
                FieldInfo[] allFields = typeof(Gdi).GetFields(BindingFlags.Static | BindingFlags.Public);

                return allFields
                    .Where(f => f.Name.StartsWith("PFD_", StringComparison.OrdinalIgnoreCase))
                    .Where(f => f.FieldType == typeof(int))
                    .Select(f => new KeyValuePair<string, int>(f.Name, ((int)f.GetValue(null))))
                    .ToArray();
            }
            catch
            {
                // On any reflection error the table is empty, and decoded flag strings come out
                // blank.
                return new KeyValuePair<string, int>[0];
            }
        }

        private static bool HasFlag(int flags, int flagToCheck)
        {
            // True only when every bit of flagToCheck is set: for flags 0b0110, 0b0010 gives true
            // but 0b0011 false; a zero-valued constant matches any flags value.
            return ((flags & flagToCheck) == flagToCheck);
        }

        private static string GetFlagsString(in Gdi.PIXELFORMATDESCRIPTOR PixelFormatDescriptor)
        {
            var sb = new StringBuilder();

            int flags = PixelFormatDescriptor.dwFlags;

            // Each entry whose bits are all present is appended in table order, joined with " | ",
            // so two matches give "first | second".
            foreach (KeyValuePair<string, int> kvp in allFlags)
            {
                if (HasFlag(flags, kvp.Value))
                {
                    if (sb.Length != 0)
                    {
                        sb.Append(" | ");
                    }

                    sb.Append(kvp.Key);
                }
            }

            return sb.ToString();
        }
    }
}
