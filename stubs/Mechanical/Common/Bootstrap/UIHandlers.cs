// Stands in for the UI thread handlers of the outside library Mechanical (task scheduler, WPF dispatcher).
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Threading;
using Mechanical.Bootstrap;

namespace Mechanical.Common.Bootstrap
{
    /// <summary>
    /// Treats a task scheduler as the UI thread: the code runs as tasks of that scheduler.
    /// </summary>
    public sealed class TaskSchedulerUIHandler : IUIThreadHandler
    {
        private readonly TaskScheduler scheduler;

        public TaskSchedulerUIHandler(TaskScheduler scheduler)
        {
            this.scheduler = scheduler ?? throw new ArgumentNullException(nameof(scheduler));
        }

        public bool IsOnUIThread()
        {
            return TaskScheduler.Current == this.scheduler;
        }

        public void Invoke(Action action)
        {
            this.InvokeAsync(action).GetAwaiter().GetResult();
        }

        public Task InvokeAsync(Action action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            return Task.Factory.StartNew(action, CancellationToken.None, TaskCreationOptions.DenyChildAttach, this.scheduler);
        }
    }

    /// <summary>
    /// Runs the code on the thread of a WPF dispatcher, at the given priority.
    /// </summary>
    public sealed class DispatcherUIHandler : IUIThreadHandler
    {
        private readonly Dispatcher dispatcher;
        private readonly DispatcherPriority priority;

        public DispatcherUIHandler(Dispatcher dispatcher, DispatcherPriority priority)
        {
            this.dispatcher = dispatcher ?? throw new ArgumentNullException(nameof(dispatcher));
            this.priority = priority;
        }

        public bool IsOnUIThread()
        {
            return this.dispatcher.CheckAccess();
        }

        public void Invoke(Action action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            this.dispatcher.Invoke(action, this.priority);
        }

        public Task InvokeAsync(Action action)
        {
            if (action == null)
                throw new ArgumentNullException(nameof(action));

            return this.dispatcher.InvokeAsync(action, this.priority).Task;
        }
    }
}
