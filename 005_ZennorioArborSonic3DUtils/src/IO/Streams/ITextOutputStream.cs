using System;
using System.Text;

namespace Zennorio.ArborSonic3D.Utils.IO.Streams
{
    /// <summary>
    /// Provides a write-only text stream.
    /// </summary>
    public interface ITextOutputStream
        : IBuiltInTypesOutputStream
    {
        /// <summary>
        /// Encoding of the stream.
        /// </summary>
        Encoding Encoding
        {
            // Encoding the text is written in.
            get;
        }

        /// <summary>
        /// New line mapping.
        /// </summary>
        string NewLine
        {
            // Sequence written by every WriteLine overload.
            get;
            set;
        }

        /// <summary>
        /// Format provider to use.
        /// </summary>
        IFormatProvider FormatProvider
        {
            // Used to format numbers and format strings, so output depends on its culture.
            get;
        }

        /// <summary>
        /// Write a character buffer.
        /// </summary>
        /// <param name="buffer">Character buffer.</param>
        void Write(char[] buffer);

        /// <summary>
        /// Write a character buffer.
        /// </summary>
        /// <param name="buffer">Character buffer.</param>
        /// <param name="iOffset">Offset in buffer.</param>
        /// <param name="iCnt">Number of characters to write.</param>
        void Write(char[] buffer, int iOffset, int iCnt);

        /// <summary>
        /// Write a formatted string.
        /// </summary>
        /// <param name="sFormat">Format string.</param>
        /// <param name="args">Arguments.</param>
        void Write(string sFormat, params object[] args);

        /// <summary>
        /// Write new line.
        /// </summary>
        void WriteLine();

        /// <summary>
        /// Write text and new line.
        /// </summary>
        /// <param name="str">Text.</param>
        void WriteLine(string str);

        /// <summary>
        /// Write char and new line.
        /// </summary>
        /// <param name="ch">Char.</param>
        void WriteLine(char ch);

        /// <summary>
        /// Write a formatted string.
        /// </summary>
        /// <param name="sFormat">Format string.</param>
        /// <param name="args">Arguments.</param>
        void WriteLine(string sFormat, params object[] args);

        /// <summary>
        /// Write a boolean value and new line.
        /// </summary>
        /// <param name="value">Boolean value.</param>
        void WriteLine(bool value);

        /// <summary>
        /// Write a byte value and new line.
        /// </summary>
        /// <param name="value">Byte value.</param>
        void WriteLine(byte value);

        /// <summary>
        /// Write a signed byte value and new line.
        /// </summary>
        /// <param name="value">Signed byte value.</param>
        void WriteLine(sbyte value);

        /// <summary>
        /// Write a decimal value and new line.
        /// </summary>
        /// <param name="value">Decimal value.</param>
        void WriteLine(decimal value);

        /// <summary>
        /// Write a double value and new line.
        /// </summary>
        /// <param name="value">Double value.</param>
        void WriteLine(double value);

        /// <summary>
        /// Write a float value and new line.
        /// </summary>
        /// <param name="value">Float value.</param>
        void WriteLine(float value);

        /// <summary>
        /// Write a signed short value and new line.
        /// </summary>
        /// <param name="value">Signed short value.</param>
        void WriteLine(short value);

        /// <summary>
        /// Write an unsigned short value and new line.
        /// </summary>
        /// <param name="value">Unsigned short value.</param>
        void WriteLine(ushort value);

        /// <summary>
        /// Write a signed int value and new line.
        /// </summary>
        /// <param name="value">Signed int value.</param>
        void WriteLine(int value);

        /// <summary>
        /// Write an unsigned int value and new line.
        /// </summary>
        /// <param name="value">Unsigned int value.</param>
        void WriteLine(uint value);

        /// <summary>
        /// Write a signed long value and new line.
        /// </summary>
        /// <param name="value">Signed long value.</param>
        void WriteLine(long value);

        /// <summary>
        /// Write an unsigned long value and new line.
        /// </summary>
        /// <param name="value">Unsigned long value.</param>
        void WriteLine(ulong value);
    }
}
