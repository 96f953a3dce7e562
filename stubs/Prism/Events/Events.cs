// Stand-in for Prism.Events (Prism library, not on the package registry): working replacement, an event aggregator with publish/subscribe events.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Prism.Events
{
    public enum ThreadOption
    {
        /// <summary>The handler runs on the thread that publishes.</summary>
        PublisherThread,

        /// <summary>The handler runs through the synchronization context of the thread that created the aggregator, or on the publisher's thread when there is none.</summary>
        UIThread
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>
    /// Keeps one instance per event type. <see cref="Instance"/> is the application-wide aggregator.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> _events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext _uiContext = SynchronizationContext.Current;

        public static IEventAggregator Instance { get; } = new EventAggregator();

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (_events)
            {
                if (!_events.TryGetValue(typeof(TEventType), out var existing))
                {
                    existing = new TEventType { UIContext = _uiContext };
                    _events.Add(typeof(TEventType), existing);
                }

                return (TEventType)existing;
            }
        }
    }

    /// <summary>
    /// Holds the subscribers of one event and calls them on the thread their option asks for.
    /// </summary>
    public abstract class EventBase
    {
        private readonly List<KeyValuePair<Action<object>, ThreadOption>> _subscribers = new List<KeyValuePair<Action<object>, ThreadOption>>();

        internal SynchronizationContext UIContext { private get; set; }

        private protected void Add(Action<object> handler, ThreadOption threadOption)
        {
            lock (_subscribers)
            {
                _subscribers.Add(new KeyValuePair<Action<object>, ThreadOption>(handler, threadOption));
            }
        }

        private protected void Raise(object payload)
        {
            KeyValuePair<Action<object>, ThreadOption>[] subscribers;
            lock (_subscribers)
            {
                subscribers = _subscribers.ToArray();
            }

            foreach (var subscriber in subscribers)
            {
                var handler = subscriber.Key;
                if (subscriber.Value == ThreadOption.UIThread && UIContext != null)
                {
                    UIContext.Post(_ => handler(payload), null);
                }
                else
                {
                    handler(payload);
                }
            }
        }
    }

    public class PubSubEvent : EventBase
    {
        /// <summary>
        /// Handlers are held strongly either way.
        /// </summary>
        public void Subscribe(Action action, ThreadOption threadOption = ThreadOption.PublisherThread, bool holdStrongly = false)
        {
            Add(_ => action(), threadOption);
        }

        public void Publish()
        {
            Raise(null);
        }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        /// <summary>
        /// Handlers are held strongly either way.
        /// </summary>
        public void Subscribe(Action<TPayload> action, ThreadOption threadOption = ThreadOption.PublisherThread, bool holdStrongly = false)
        {
            Add(payload => action((TPayload)payload), threadOption);
        }

        /// <summary>
        /// A handler that ignores the payload.
        /// </summary>
        public void Subscribe(Action action, ThreadOption threadOption)
        {
            Add(_ => action(), threadOption);
        }

        public void Publish(TPayload payload)
        {
            Raise(payload);
        }
    }
}
