/*
 * Wraps a BluetoothError code in an exception and stores it under "BtError", plus the source under
 * "Source" when one is given. FindIn searches depth-first for the first BluetoothException in an
 * exception tree and returns null if there is none. It checks the exception itself, then each
 * AggregateException inner exception in order, then the InnerException chain.
 */
using Mechanical.Conditions;
using System;

namespace Zennorio.Common.Bluetooth
{
    internal class BluetoothException : Exception
    {
        public BluetoothException(BluetoothError error, Exception innerException = null, string source = null)
            : base(null, innerException)
        {
            Ensure.That(error).IsDefined();
            Error = error;
            this.Store("BtError", Error);
            Source = source;
            if (!string.IsNullOrEmpty(source))
            {
                this.Store("Source", source);
            }
        }

        public BluetoothError Error { get; private set; }

        public string Source { get; }
        public static BluetoothException FindIn(Exception ex)
        {
            if (ex == null) return null;
            var bt = ex as BluetoothException;
            if (bt != null) return bt;
            var agg = ex as AggregateException;
            if (agg != null)
            {
                for (int i = 0; i < agg.InnerExceptions.Count; i++)
                {
                    bt = FindIn(agg.InnerExceptions[i]);
                    if (bt != null)
                    {
                        return bt;
                    }
                }
            }
            // Also reached by an AggregateException whose inner list held no match.
            return FindIn(ex.InnerException);
        }
    }
}
