// Stand-in for Prism's Prism.Events (not served here): only the members this program calls.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Prism.Events
{
    public enum ThreadOption
    {
        UIThread,
    }

    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : EventBase, new();
    }

    /// <summary>
    /// Hands out one event instance per event type. UIThread subscribers are posted to the
    /// synchronization context captured when the aggregator was made.
    /// </summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, EventBase> events = new Dictionary<Type, EventBase>();
        private readonly SynchronizationContext uiContext = SynchronizationContext.Current;

        public TEventType GetEvent<TEventType>() where TEventType : EventBase, new()
        {
            lock (events)
            {
                EventBase existing;
                if (!events.TryGetValue(typeof(TEventType), out existing))
                {
                    existing = new TEventType { UIContext = uiContext };
                    events[typeof(TEventType)] = existing;
                }
                return (TEventType)existing;
            }
        }
    }

    public abstract class EventBase
    {
        internal SynchronizationContext UIContext { get; set; }
    }

    public class PubSubEvent<TPayload> : EventBase
    {
        private readonly List<KeyValuePair<Action<TPayload>, ThreadOption>> subscribers = new List<KeyValuePair<Action<TPayload>, ThreadOption>>();

        /// <summary>
        /// This stub keeps a strong reference to each subscriber and returns nothing, unlike Prism,
        /// which by default holds subscribers weakly and returns a SubscriptionToken.
        /// </summary>
        public void Subscribe(Action<TPayload> action, ThreadOption threadOption)
        {
            lock (subscribers)
            {
                subscribers.Add(new KeyValuePair<Action<TPayload>, ThreadOption>(action, threadOption));
            }
        }

        public void Publish(TPayload payload)
        {
            KeyValuePair<Action<TPayload>, ThreadOption>[] current;
            lock (subscribers)
            {
                current = subscribers.ToArray();
            }

            foreach (var subscriber in current)
            {
                var action = subscriber.Key;
                // With no captured context the stub calls UIThread subscribers inline, unlike
                // Prism, which throws when subscribing with UIThread without a synchronization
                // context.
                if (subscriber.Value == ThreadOption.UIThread && UIContext != null)
                {
                    UIContext.Post(_ => action(payload), null);
                }
                else
                {
                    action(payload);
                }
            }
        }
    }
}
