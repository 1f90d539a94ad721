// Stands in for the bootstrap interfaces of Mechanical.Bootstrap in the outside library Mechanical.
using System;
using System.Threading.Tasks;

namespace Mechanical.Bootstrap
{
    /// <summary>
    /// Receives the exceptions that <see cref="AppCore.HandleException"/> hands on.
    /// </summary>
    public interface IExceptionSink
    {
        void Handle(Exception exception);
    }

    /// <summary>
    /// Reports exceptions caught somewhere (a dispatcher, the app domain, ...); <see cref="AppCore"/>
    /// hands them on to the sinks.
    /// </summary>
    public interface IExceptionSource
    {
        event Action<Exception> ExceptionCaught;
    }

    /// <summary>
    /// Runs code on the UI thread.
    /// </summary>
    public interface IUIThreadHandler
    {
        bool IsOnUIThread();

        /// <summary>Runs the action on the UI thread and waits for it.</summary>
        void Invoke(Action action);

        /// <summary>Queues the action on the UI thread; the task completes when it has run.</summary>
        Task InvokeAsync(Action action);
    }
}
