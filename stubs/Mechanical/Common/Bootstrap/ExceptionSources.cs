// Stands in for the exception sources of the outside library Mechanical (app domain, tasks, WPF dispatcher).
using System;
using System.Threading.Tasks;
using System.Windows.Threading;
using Mechanical.Bootstrap;

namespace Mechanical.Common.Bootstrap
{
    /// <summary>
    /// Reports the exceptions no thread of the app domain caught.
    /// </summary>
    public sealed class AppDomainExceptionSource : IExceptionSource
    {
        public AppDomainExceptionSource()
        {
            AppDomain.CurrentDomain.UnhandledException += this.OnUnhandledException;
        }

        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            var exception = e.ExceptionObject as Exception ?? new Exception("Non-exception object thrown: " + e.ExceptionObject);
            this.ExceptionCaught?.Invoke(exception);
        }

        public event Action<Exception> ExceptionCaught;
    }

    /// <summary>
    /// Reports the exceptions of tasks that nobody observed, and marks them observed.
    /// </summary>
    public sealed class UnobservedTaskExceptionSource : IExceptionSource
    {
        public UnobservedTaskExceptionSource()
        {
            TaskScheduler.UnobservedTaskException += this.OnUnobservedTaskException;
        }

        private void OnUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            e.SetObserved();
            this.ExceptionCaught?.Invoke(e.Exception);
        }

        public event Action<Exception> ExceptionCaught;
    }

    /// <summary>
    /// Reports the exceptions a WPF application's dispatcher did not handle, and marks them handled.
    /// </summary>
    public sealed class DispatcherExceptionSource : IExceptionSource
    {
        public DispatcherExceptionSource(System.Windows.Application application)
        {
            if (application == null)
                throw new ArgumentNullException(nameof(application));

            application.DispatcherUnhandledException += this.OnDispatcherUnhandledException;
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            e.Handled = true;
            this.ExceptionCaught?.Invoke(e.Exception);
        }

        public event Action<Exception> ExceptionCaught;
    }
}
