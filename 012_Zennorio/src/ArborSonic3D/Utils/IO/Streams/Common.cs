/*
 * Declares a text writer that renders primitive values, strings and formatted text using a chosen
 * encoding, line terminator and format provider. It also declares flags that tell a stream wrapper
 * which lifetime operations it may pass on to the wrapped stream.
 */
using System;
using System.Text;

namespace Zennorio.ArborSonic3D.Utils.IO.Streams
{
    /// <summary>
    /// The inherited IOutputStream&lt;T&gt; bases supply the typed Write members; this interface
    /// adds char-array writes and a WriteLine for each primitive type.
    /// </summary>
    internal interface ITextOutputStream : IBuiltInTypesOutputStream, IOutputStream<bool>, IOutputStreamBase, IStreamBase, IDisposableObject, IDisposable,
        IOutputStream<byte>, IOutputStream<sbyte>, IOutputStream<char>, IOutputStream<decimal>, IOutputStream<double>, IOutputStream<float>,
        IOutputStream<short>, IOutputStream<ushort>, IOutputStream<int>, IOutputStream<uint>, IOutputStream<long>, IOutputStream<ulong>, IOutputStream<string>
    {
        Encoding Encoding { get; }
        string NewLine { get; set; }
        IFormatProvider FormatProvider { get; }
        void Write(char[] buffer);
        void Write(char[] buffer, int iOffset, int iCnt);
        void Write(string sFormat, params object[] args);
        void WriteLine();
        void WriteLine(string str);
        void WriteLine(char ch);
        void WriteLine(string sFormat, params object[] args);
        void WriteLine(bool value);
        void WriteLine(byte value);
        void WriteLine(sbyte value);
        void WriteLine(decimal value);
        void WriteLine(double value);
        void WriteLine(float value);
        void WriteLine(short value);
        void WriteLine(ushort value);
        void WriteLine(int value);
        void WriteLine(uint value);
        void WriteLine(long value);
        void WriteLine(ulong value);
    }

    [Flags] internal enum StreamWrappingOptions
    {
        None = 0,
        CanClose = 1,
        CanDispose = 2,
        /// <summary>
        /// Combines both bits, so its value is 1 | 2 = 3; test a single right with HasFlag or a
        /// bitwise AND rather than with equality.
        /// </summary>
        CanCloseAndDispose = CanClose | CanDispose
    }
}
