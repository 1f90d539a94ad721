using System;
using System.Collections.Generic;
using System.Linq;

namespace Zennorio
{
    /// <summary>
    /// Helper class for subscribing to different events and propagating them through single type event.
    /// </summary>
    internal class EventSubscription
    {
        private List<EventSource> sources;
        /// <summary>
        /// One delegate instance is kept so RemoveEventHandler can match exactly the handler that
        /// AddEventHandler added.
        /// </summary>
        private EventHandler propagator;

        /// <summary>
        /// Events from all subscribed objects are propagated through a single type event.
        /// </summary>
        public event EventHandler Handler;

        /// <summary>
        /// Initializes a new instance of the <see cref="EventSubscription"/> class.
        /// </summary>
        public EventSubscription()
        {
            sources = new List<EventSource>();
            propagator = EventPropagator;
        }

        /// <summary>
        /// Subscribes to the specified event.
        /// </summary>
        /// <param name="target">Object.</param>
        /// <param name="event_name">Event name.</param>
        public void Subscribe(object target, string event_name)
        {
            sources.Add(new EventSource(target, event_name));
            // GetEvent returns null for an unknown event name, so a wrong name throws here, after
            // the source has already been recorded.
            target.GetType().GetEvent(event_name).AddEventHandler(target, propagator);
        }

        /// <summary>
        /// Unsubscrines the specified event.
        /// </summary>
        /// <param name="target">Object.</param>
        /// <param name="event_name">Event name.</param>
        public void Unsubscribe(object target, string event_name)
        {
            // Handlers are removed before the entries are dropped from the list; the reverse order
            // would leave handlers attached with no record of them.
            Unsubscribe(sources.FindAll(es => (es.Target == target) && (es.EventName == event_name)));
            sources.RemoveAll(es => (es.Target == target) && (es.EventName == event_name));
        }

        /// <summary>
        /// Unsubscribes the specified object.
        /// </summary>
        /// <param name="target">Object.</param>
        public void Unsubscribe(object target)
        {
            Unsubscribe(sources.FindAll(es => es.Target == target));
            sources.RemoveAll(es => es.Target == target);
        }

        /// <summary>
        /// Unsubscribes all subscribed objects.
        /// </summary>
        public void Clear()
        {
            // Passing the field itself is safe because the loop only reads it, and the list is
            // cleared only after the loop ends.
            Unsubscribe(sources);
            sources.Clear();
        }

        private void Unsubscribe(IEnumerable<EventSource> sources)
        {
            foreach (var es in sources)
                es.Target.GetType().GetEvent(es.EventName).RemoveEventHandler(es.Target, propagator);
        }

        private void EventPropagator(object sender, EventArgs e)
        {
            // Raises Handler with the original sender, so subscribers can still tell which object
            // fired.
            if (Handler != null)
                Handler(sender, e);
        }

        /// <summary>
        /// Private event source type.
        /// </summary>
        private struct EventSource
        {
            public object Target;
            public string EventName;

            /// <summary>
            /// Initializes a new instance of the <see cref="EventSource"/> struct.
            /// </summary>
            /// <param name="target">Object.</param>
            /// <param name="event_name">Event name.</param>
            public EventSource(object target, string event_name)
            {
                // Need this assignment otherwise C# complier complains
                this = new EventSource();

                Target = target;
                EventName = event_name;
            }
        }
    }
}
