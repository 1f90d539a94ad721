// Stands in for the log exception sink of the outside library Mechanical.
using System;
using System.Diagnostics;
using Mechanical.Bootstrap;

namespace Mechanical.Common.Bootstrap
{
    /// <summary>
    /// Writes each exception, with its stored data, to the trace listeners.
    /// </summary>
    public sealed class LogExceptionSink : IExceptionSink
    {
        public void Handle(Exception exception)
        {
            if (exception == null)
                return;

            var text = exception.ToString();
            foreach (System.Collections.DictionaryEntry entry in exception.Data)
                text += Environment.NewLine + "  " + entry.Key + " = " + entry.Value;

            Trace.TraceError(text);
        }
    }
}
