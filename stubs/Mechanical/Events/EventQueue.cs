// Stands in for the event queue of the outside library Mechanical.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Mechanical.Bootstrap;

namespace Mechanical.Events
{
    /// <summary>
    /// Events wait in a queue and a background thread hands each to the handlers subscribed to its
    /// type, in the order they subscribed, waiting for the task each returns. An exception of a
    /// handler goes to <see cref="AppCore.HandleException"/>. After the shutdown event the thread ends.
    /// </summary>
    internal sealed class EventQueue : IEventHandlerQueue
    {
        private readonly object syncLock = new object();
        private readonly List<KeyValuePair<Type, Func<object, Task>>> subscribers = new List<KeyValuePair<Type, Func<object, Task>>>();
        private readonly BlockingCollection<object> events = new BlockingCollection<object>();
        private Thread thread;
        private bool shutdownBegun;

        public void Subscribe<T>(IEventHandler<T> handler)
        {
            if (handler == null)
                throw new ArgumentNullException(nameof(handler));

            lock (this.syncLock)
                this.subscribers.Add(new KeyValuePair<Type, Func<object, Task>>(typeof(T), evnt => handler.Handle((T)evnt, this)));
        }

        public void BeginShutdown()
        {
            if (!this.TryBeginShutdown())
                throw new InvalidOperationException("The event queue is already shutting down!");
        }

        public bool TryBeginShutdown()
        {
            lock (this.syncLock)
            {
                if (this.shutdownBegun)
                    return false;

                this.shutdownBegun = true;
                this.Enqueue(new EventQueueShutDownEvent());
                return true;
            }
        }

        private void Enqueue(object evnt)
        {
            lock (this.syncLock)
            {
                this.events.Add(evnt);

                if (this.thread == null)
                {
                    this.thread = new Thread(this.Run) { IsBackground = true, Name = "Event queue" };
                    this.thread.Start();
                }
            }
        }

        private void Run()
        {
            foreach (var evnt in this.events.GetConsumingEnumerable())
            {
                KeyValuePair<Type, Func<object, Task>>[] handlers;
                lock (this.syncLock)
                    handlers = this.subscribers.ToArray();

                foreach (var handler in handlers)
                {
                    if (!handler.Key.IsInstanceOfType(evnt))
                        continue;

                    try
                    {
                        handler.Value(evnt)?.GetAwaiter().GetResult();
                    }
                    catch (Exception exception)
                    {
                        AppCore.HandleException(exception);
                    }
                }

                if (evnt is EventQueueShutDownEvent)
                {
                    this.events.CompleteAdding();
                    return;
                }
            }
        }
    }
}
