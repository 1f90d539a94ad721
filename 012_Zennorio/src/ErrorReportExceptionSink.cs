/*
 * Forwards each exception to the error report handler with false as its second argument.
 */
using Mechanical.Bootstrap;
using System;

namespace Zennorio
{
    class ErrorReportExceptionSink : IExceptionSink
    {
        public async void Handle(Exception exception)
        {
            await ArborSonic3DErrorReport.HandleAsync(exception, false);
        }
    }
}
