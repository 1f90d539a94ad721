/*
 * Carries a BluetoothError code on an exception and attaches that code, plus any non-empty source
 * string, to the exception through Store. FindIn walks an exception tree to find the first such
 * exception.
 */
using Mechanical.Conditions;
using System;

namespace Zennorio.Common.Bluetooth
{
    public class BluetoothException : Exception
    {
        public BluetoothException(
                BluetoothError error,
                Exception innerException = null,
                string source = null)
                : base(null, innerException)
        {
            // Rejects an undefined enum value before anything is stored.
            Ensure.That(error).IsDefined();
            Error = error;

            this.Store("BtError", Error);
            Source = source;
            if (!string.IsNullOrEmpty(source))
            {
                this.Store("Source", source);
            }
        }

        public BluetoothError Error
        {
            get;
            private set;
        }

        public string Source { get; }

        /// <summary>
        /// Searches depth-first: first the exception itself, then each inner exception of an
        /// AggregateException in order, then InnerException. It returns null only when no
        /// BluetoothException can be reached.
        /// </summary>
        public static BluetoothException FindIn(Exception ex)
        {
            if (ex == null)
            {
                return null;
            }
            if (ex is BluetoothException e)
            {
                return e;
            }
            if (ex is AggregateException ch)
            {
                for (int i = 0; i < ch.InnerExceptions.Count; i++)
                {
                    e = BluetoothException.FindIn(ch.InnerExceptions[i]);
                    if (e != null)
                    {
                        return e;
                    }
                }
            }
            return BluetoothException.FindIn(ex.InnerException);
        }
    }
}
