// Stands in for the event queue types of Mechanical.Events in the outside library Mechanical.
using System.Threading.Tasks;

namespace Mechanical.Events
{
    /// <summary>
    /// Handles the events of type <typeparamref name="T"/> that the queue delivers.
    /// </summary>
    public interface IEventHandler<in T>
    {
        /// <summary>May return null when the handling is already complete.</summary>
        Task Handle(T evnt, IEventHandlerQueue queue);
    }

    /// <summary>
    /// Delivers events to the handlers subscribed to them, one event at a time, on a thread of its own.
    /// </summary>
    public interface IEventHandlerQueue
    {
        void Subscribe<T>(IEventHandler<T> handler);

        /// <summary>Queues the <see cref="EventQueueShutDownEvent"/>; throws if shutdown has already begun.</summary>
        void BeginShutdown();

        /// <summary>Queues the <see cref="EventQueueShutDownEvent"/>; false if shutdown has already begun.</summary>
        bool TryBeginShutdown();
    }

    /// <summary>
    /// The last event of a queue: handlers get it when the queue shuts down.
    /// </summary>
    public sealed class EventQueueShutDownEvent
    {
        internal EventQueueShutDownEvent()
        {
        }
    }
}
