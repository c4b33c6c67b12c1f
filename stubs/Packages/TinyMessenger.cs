// Stand-in for the TinyMessenger package (not served here): a hub that keeps subscriptions by message type,
// publishes to them and hands out tokens to unsubscribe. Written for LANDELIN from its calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace TinyMessenger
{
    public interface ITinyMessage
    {
        object Sender { get; }
    }

    public sealed class TinyMessageSubscriptionToken : IDisposable
    {
        readonly ITinyMessengerHub _hub;

        internal TinyMessageSubscriptionToken(ITinyMessengerHub hub)
        {
            _hub = hub;
        }

        public void Dispose()
        {
            _hub?.Unsubscribe(this);
        }
    }

    public interface ITinyMessengerHub
    {
        TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : class, ITinyMessage;
        void Unsubscribe<TMessage>(TinyMessageSubscriptionToken subscriptionToken) where TMessage : class, ITinyMessage;
        void Unsubscribe(TinyMessageSubscriptionToken subscriptionToken);
        void Publish<TMessage>(TMessage message) where TMessage : class, ITinyMessage;
    }

    public class TinyMessengerHub : ITinyMessengerHub
    {
        readonly List<(TinyMessageSubscriptionToken Token, Func<object, bool> Filter, Action<object> Deliver)> _subscriptions = new();
        readonly object _lock = new object();

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction) where TMessage : class, ITinyMessage
        {
            return Subscribe(deliveryAction, m => true);
        }

        public TinyMessageSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, Func<TMessage, bool> messageFilter) where TMessage : class, ITinyMessage
        {
            var token = new TinyMessageSubscriptionToken(this);
            lock (_lock)
                _subscriptions.Add((token, m => m is TMessage t && messageFilter(t), m => deliveryAction((TMessage)m)));
            return token;
        }

        public void Unsubscribe<TMessage>(TinyMessageSubscriptionToken subscriptionToken) where TMessage : class, ITinyMessage
        {
            Unsubscribe(subscriptionToken);
        }

        public void Unsubscribe(TinyMessageSubscriptionToken subscriptionToken)
        {
            lock (_lock)
                _subscriptions.RemoveAll(s => s.Token == subscriptionToken);
        }

        public void Publish<TMessage>(TMessage message) where TMessage : class, ITinyMessage
        {
            List<(TinyMessageSubscriptionToken Token, Func<object, bool> Filter, Action<object> Deliver)> targets;
            lock (_lock)
                targets = _subscriptions.Where(s => s.Filter(message)).ToList();
            // An exception from one delivery stops the loop and reaches the publisher, whereas
            // TinyMessenger's hub catches delivery errors and goes on to the remaining
            // subscribers.
            foreach (var target in targets)
                target.Deliver(message);
        }
    }
}
