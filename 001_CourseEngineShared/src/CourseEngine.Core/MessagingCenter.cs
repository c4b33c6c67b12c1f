/*
 * Routes named messages from a sender to callbacks kept in one shared list of (subscriber,
 * message, sender type, callback) entries. Subscribe and Unsubscribe change that list under a
 * lock, and Send calls each callback whose message and sender type both match. Current is a single
 * process-wide instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace CourseEngine.Core
{
    /// <summary>
    /// Sends string-keyed messages from a sender to the subscribers of that message.
    /// </summary>
    public class MessagingCenter
    {
        readonly List<(object Subscriber, string Message, Type SenderType, Action<object> Callback)> _subscriptions = new List<(object, string, Type, Action<object>)>();

        public static MessagingCenter Current { get; } = new MessagingCenter();

        public void Subscribe<TSender>(object subscriber, string message, Action<TSender> callback)
        {
            // Duplicates are not checked, so subscribing twice runs the callback twice per Send;
            // the stored wrapper casts the object back to TSender.
            lock (_subscriptions)
                _subscriptions.Add((subscriber, message, typeof(TSender), s => callback((TSender)s)));
        }

        public void Unsubscribe<TSender>(object subscriber, string message)
        {
            // Removes every matching entry, duplicates included, and compares subscribers by
            // reference.
            lock (_subscriptions)
                _subscriptions.RemoveAll(s => s.Subscriber == subscriber && s.Message == message && s.SenderType == typeof(TSender));
        }

        public void Send<TSender>(TSender sender, string message)
        {
            List<Action<object>> callbacks;
            // Callbacks are copied under the lock and run outside it, so a callback may subscribe
            // or unsubscribe without deadlocking. Sender types must match exactly, so
            // Send<Derived> skips subscribers registered for a base type.
            lock (_subscriptions)
                callbacks = _subscriptions.Where(s => s.Message == message && s.SenderType == typeof(TSender)).Select(s => s.Callback).ToList();
            foreach (var callback in callbacks)
                callback(sender);
        }
    }
}
