/*
 * Runs one cancellable action on its own long-running task and exposes an ID, a cancel switch and
 * a running check. Repeatable holds a single action and starts fresh BackgroundTask instances of
 * it on demand. It guards the current instance with a lock, so a running check and a start cannot
 * interleave. Cancellation is cooperative: the action stops only if it watches the token it is
 * given.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Zennorio.TimeRowReaders
{
    internal class BackgroundTask
    {
        private readonly CancellationTokenSource cts;
        private readonly Task task;
        private static int numTasksStarted;

        private BackgroundTask(Action<CancellationToken> action)
        {
            if (action == null)
                throw new ArgumentNullException("action");

            // Interlocked keeps IDs distinct across threads. The counter is static, so the first
            // task in the process gets 1, the next gets 2, and so on.
            CustomID = Interlocked.Increment(ref numTasksStarted);

            cts = new CancellationTokenSource();
            // The token also goes to StartNew, so a cancel that lands before the task begins keeps
            // the action from running at all. LongRunning hints that the default scheduler should
            // use a dedicated thread.
            task = Task.Factory.StartNew(() => action(cts.Token), cts.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        public static BackgroundTask Start(Action<CancellationToken> task)
        {
            return new BackgroundTask(task);
        }

        public int CustomID { get; }

        public bool IsCancelled => cts.IsCancellationRequested;

        public void Cancel()
        {
            cts.Cancel();
        }

        public bool IsRunning
        {
            get
            {
                var status = task.Status;
                // TaskStatus orders Created, WaitingForActivation, WaitingToRun and Running below
                // the finished states. The result is therefore true until the task completes,
                // faults or is cancelled.
                return status <= TaskStatus.Running;
            }
        }

        public void WaitUntilStopped()
        {
            if (!IsRunning)
                return;

            // Blocks the caller. GetResult rethrows a fault from the action unwrapped, and throws
            // if the task ended cancelled.
            task.GetAwaiter().GetResult();
        }

        internal class Repeatable
        {
            private readonly Action<CancellationToken> action;
            private readonly object syncLock = new object();
            private BackgroundTask currentTask;

            internal Repeatable(Action<CancellationToken> dlgt)
            {
                action = dlgt ?? throw new ArgumentNullException(nameof(dlgt));
            }

            public bool IsRunning
            {
                get
                {
                    lock (syncLock)
                        return currentTask?.IsRunning ?? false;
                }
            }

            public bool IsCancelled
            {
                get
                {
                    lock (syncLock)
                        return currentTask?.IsCancelled ?? false;
                }
            }

            public void Cancel()
            {
                lock (syncLock)
                    currentTask?.Cancel();
            }

            public bool StartIfNotRunning()
            {
                lock (syncLock)
                {
                    // The check and the start share the lock, so two callers cannot both start a
                    // copy. Monitor locks are re-entrant, so StartNew can take the same lock
                    // inside.
                    if (currentTask?.IsRunning ?? false)
                        return false;

                    StartNew(false);
                    return true;
                }
            }

            public void StartNew(bool cancelPrevious)
            {
                lock (syncLock)
                {
                    // The old task is only signalled, not awaited. With false it keeps running
                    // alongside the new one.
                    if (cancelPrevious)
                        currentTask?.Cancel();
                    currentTask = BackgroundTask.Start(action);
                }
            }

            public void WaitUntilCurrentTaskStops()
            {
                currentTask?.WaitUntilStopped();
            }
        }
    }
}
