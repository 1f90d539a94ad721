/*
 * Runs one long-lived consumer that takes items from a blocking queue in arrival order and hands
 * each one to the subclass's HandleAsync. Subclasses feed the queue with TryEnqueue. BeginStop
 * cancels the shared token and closes the queue to new items. The worker still takes every item
 * already queued, then calls OnQueueStopped and ends. BackgroundTask lets callers await that end.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Zennorio.Log;

namespace Zennorio
{
    abstract class BackgroundTaskQueueBase<T>
    {
        protected BackgroundTaskQueueBase()
        {
            queue = new BlockingCollection<T>();
            cts = new CancellationTokenSource();
            // StartNew with an async delegate yields a Task<Task>, so Unwrap is needed for
            // BackgroundTask to finish when the whole loop ends rather than at its first await.
            this.backgroundTask = Task.Factory.StartNew(
                function: this.BackgroundWorkAsync,
                creationOptions: TaskCreationOptions.LongRunning
            ).Unwrap();
        }

        private async Task BackgroundWorkAsync()
        {
            try
            {
                while(true)
                {
                    T item;
                    // Take blocks until an item arrives, and throws InvalidOperationException only
                    // once CompleteAdding has been called and the queue is empty, which is the
                    // loop's exit signal.
                    try { item = queue.Take(); }
                    catch(InvalidOperationException) { break; }
                    try { await this.HandleAsync(item, cts.Token); }
                    catch(Exception ex) { FLog.Warn("Exception caught by background queue!", ex); }
                }
                // OnQueueStopped runs after the queue drains. An exception from HandleAsync
                // is logged and the loop moves on to the next item.
                this.OnQueueStopped();
            }
            catch(Exception ex) { FLog.Warn("Exception caught by background queue!", ex); }
        }

        protected abstract Task HandleAsync(T item, CancellationToken token);
        public void BeginStop()
        {
            // A second BeginStop call returns here, so the token is cancelled and adding completed
            // only once.
            if(queue.IsAddingCompleted)
                return;
            // Cancelling before CompleteAdding means items still being drained are handled with an
            // already-cancelled token.
            cts.Cancel();
            queue.CompleteAdding();
        }
        protected abstract void OnQueueStopped();

        protected bool TryEnqueue(T item)
        {
            try
            {
                if(queue.IsAddingCompleted)
                    return false;
                queue.Add(item);
                return true;
            }
            catch(Exception ex)
            {
                // Add racing a concurrent BeginStop throws InvalidOperationException after adding
                // is completed; that expected case returns false quietly, and any other failure is
                // logged.
                if(!(ex is InvalidOperationException) || !queue.IsAddingCompleted)
                {
                    FLog.Warn("Failed to enqueue item!", ex);
                }
                return false;
            }
        }

        public Task BackgroundTask
        {
            get { return this.backgroundTask; }
        }

        private readonly BlockingCollection<T> queue;
        private readonly Task backgroundTask;
        private readonly CancellationTokenSource cts;
    }
}
