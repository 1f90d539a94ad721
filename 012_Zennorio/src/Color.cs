/*
 * An RGBA colour with float channels, normally in 0..1. It converts to and from
 * System.Drawing.Color and an eight-digit hexadecimal RRGGBBAA text form, and can set itself as
 * the current OpenGL colour. FromString and ToString use the same layout, so a colour written by
 * ToString reads back to the nearest step of 1/255.
 */
using Zennorio.ArborSonic3D.Utils.Info;
using Zennorio.ArborSonic3D.Utils.Validation;
using System;
using System.Globalization;

namespace Zennorio
{
    namespace View
    {
        public struct Color
        {
            public static Color Black = FromRGBA(0f, 0f, 0f, 1f);
            public static Color White = FromRGBA(1f, 1f, 1f, 1f);
            public static Color Red = FromRGBA(1f, 0f, 0f, 1f);
            public static Color Green = FromRGBA(0f, 1f, 0f, 1f);
            public static Color Blue = FromRGBA(0f, 0f, 1f, 1f);

            public static Color FromRGBA(float r, float g, float b, float a)
            {
                return new Color { R = r, G = g, B = b, A = a };
            }

            public static Color FromString(string hexadec_string)
            {
                // The string must hold exactly eight hex digits, two per channel in R, G, B, A
                // order. For example, FF800080 gives R = 1, B = 0, and G and A of 128/255, about
                // 0.502.
                Ensure.IsEqualTo(hexadec_string.Length, "hexadec_string.Length", 8, "8");

                return new Color
                {
                    R = ParseHexadec(hexadec_string.Substring(0, 2)),
                    G = ParseHexadec(hexadec_string.Substring(2, 2)),
                    B = ParseHexadec(hexadec_string.Substring(4, 2)),
                    A = ParseHexadec(hexadec_string.Substring(6, 2))
                };
            }

            private static float ParseHexadec(string str)
            {
                if (!int.TryParse(str, System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int number))
                    throw CallInfo.DecorateException(new FormatException("Invalid color code."));

                // Maps 0..255 onto 0..1.
                return (float)number / 255f;
            }

            public static implicit operator Color(System.Drawing.Color color)
            {
                return new Color { R = color.R / 255f, G = color.G / 255f, B = color.B / 255f, A = color.A / 255f };
            }

            /// <summary>
            /// Alpha is dropped, since FromArgb with three arguments produces an opaque colour.
            /// Channels outside 0..1 round to values outside 0..255, which FromArgb rejects with
            /// ArgumentException.
            /// </summary>
            public static implicit operator System.Drawing.Color(Color color)
            {
                int r = (int)Math.Round(color.R * 255);
                int g = (int)Math.Round(color.G * 255);
                int b = (int)Math.Round(color.B * 255);

                return System.Drawing.Color.FromArgb(r, g, b);
            }

            public float R { get; set; }
            public float G { get; set; }
            public float B { get; set; }
            public float A { get; set; }

            public void Use()
            {
                Tao.OpenGl.Gl.glColor4f(R, G, B, A);
            }

            /// <summary>
            /// Uses the given alpha in place of A, leaving the stored value unchanged.
            /// </summary>
            public void Use(float alpha)
            {
                Tao.OpenGl.Gl.glColor4f(R, G, B, alpha);
            }

            public override string ToString()
            {
                // R, G, B, A [0..1] -> 0 - 255
                int r = (int)Math.Round(R * 255);
                int g = (int)Math.Round(G * 255);
                int b = (int)Math.Round(B * 255);
                int a = (int)Math.Round(A * 255);

                // X2 writes two uppercase hex digits per channel, the layout FromString reads.
                return r.ToString("X2") + g.ToString("X2") + b.ToString("X2") + a.ToString("X2");
            }
        }
    }
}
