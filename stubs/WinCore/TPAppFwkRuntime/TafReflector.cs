// Stand-in for the pendant app framework's message reflector (DRAVEVIO.Robotics.WinCore.TPAppFwkRuntime): subscribers by category.
using System.Collections.Generic;

namespace DRAVEVIO.Robotics.WinCore.TPAppFwkRuntime
{
    /// <summary>Called with the message published in a subscribed category.</summary>
    public delegate void TafReflectorEventHandler(object sender, TafReflectionMessage msg);

    /// <summary>A message passed to the subscribers of its category.</summary>
    public class TafReflectionMessage
    {
        public TafReflectionMessage(string category)
        {
            Category = category;
        }

        public string Category { get; private set; }
    }

    /// <summary>
    /// Keeps subscribers by category and passes them what is published there.
    /// </summary>
    public static class TafReflector
    {
        private static readonly Dictionary<string, List<Subscription>> _subscriptions = new Dictionary<string, List<Subscription>>();

        public static void SubscribeCategory(object subscriber, TafReflectorEventHandler handler, string category)
        {
            lock (_subscriptions)
            {
                List<Subscription> list;
                if (!_subscriptions.TryGetValue(category, out list))
                {
                    list = new List<Subscription>();
                    _subscriptions.Add(category, list);
                }
                list.Add(new Subscription(subscriber, handler));
            }
        }

        /// <summary>Removes the subscriber's handler (an equal delegate) from the category.</summary>
        public static void UnsubscribeCategory(object subscriber, TafReflectorEventHandler handler, string category)
        {
            lock (_subscriptions)
            {
                List<Subscription> list;
                if (_subscriptions.TryGetValue(category, out list))
                {
                    list.RemoveAll(s => ReferenceEquals(s.Subscriber, subscriber) && s.Handler == handler);
                }
            }
        }

        /// <summary>Calls every handler subscribed to the category, in subscription order.</summary>
        public static void Publish(object sender, string category, TafReflectionMessage msg)
        {
            Subscription[] targets;
            lock (_subscriptions)
            {
                List<Subscription> list;
                if (!_subscriptions.TryGetValue(category, out list))
                {
                    return;
                }
                targets = list.ToArray();
            }
            foreach (Subscription subscription in targets)
            {
                subscription.Handler(sender, msg);
            }
        }

        private class Subscription
        {
            public Subscription(object subscriber, TafReflectorEventHandler handler)
            {
                Subscriber = subscriber;
                Handler = handler;
            }

            public object Subscriber { get; private set; }

            public TafReflectorEventHandler Handler { get; private set; }
        }
    }
}
