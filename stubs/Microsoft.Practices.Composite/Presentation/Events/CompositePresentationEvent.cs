/*
 * Stand-in for the WPF event type of the Composite Application Library (Prism CAL 2),
 * namespace Microsoft.Practices.Composite.Presentation.Events. Subscribers are held weakly
 * unless keepSubscriberReferenceAlive is set, so a collected subscriber drops out; an optional
 * filter decides per payload; Publish calls each live subscriber on the publishing thread, the
 * WPF dispatcher's thread or the thread pool, as its ThreadOption says.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Windows;
using Microsoft.Practices.Composite.Events;

namespace Microsoft.Practices.Composite.Presentation.Events
{
    public enum ThreadOption
    {
        PublisherThread,
        UIThread,
        BackgroundThread
    }

    public class CompositePresentationEvent<TPayload> : EventBase
    {
        readonly List<Subscription> _subscriptions = new List<Subscription>();

        public SubscriptionToken Subscribe(Action<TPayload> action)
        {
            return Subscribe(action, ThreadOption.PublisherThread, false, null);
        }

        public virtual SubscriptionToken Subscribe(Action<TPayload> action, ThreadOption threadOption, bool keepSubscriberReferenceAlive, Predicate<TPayload> filter)
        {
            if (action == null)
                throw new ArgumentNullException("action");
            var subscription = new Subscription
            {
                Action = new DelegateReference(action, keepSubscriberReferenceAlive),
                Filter = filter == null ? null : new DelegateReference(filter, keepSubscriberReferenceAlive),
                ThreadOption = threadOption,
                Token = new SubscriptionToken()
            };
            lock (_subscriptions)
                _subscriptions.Add(subscription);
            return subscription.Token;
        }

        public virtual void Publish(TPayload payload)
        {
            var calls = new List<KeyValuePair<Subscription, Action<TPayload>>>();
            lock (_subscriptions)
            {
                // A subscription whose action or filter was collected is removed here.
                _subscriptions.RemoveAll(subscription =>
                {
                    var action = (Action<TPayload>)subscription.Action.Target;
                    if (action == null || (subscription.Filter != null && subscription.Filter.Target == null))
                        return true;
                    calls.Add(new KeyValuePair<Subscription, Action<TPayload>>(subscription, action));
                    return false;
                });
            }
            foreach (var call in calls)
            {
                var filter = call.Key.Filter == null ? null : (Predicate<TPayload>)call.Key.Filter.Target;
                if (filter != null && !filter(payload))
                    continue;
                Dispatch(call.Key.ThreadOption, call.Value, payload);
            }
        }

        public virtual void Unsubscribe(Action<TPayload> subscriber)
        {
            lock (_subscriptions)
                _subscriptions.RemoveAll(subscription => subscriber.Equals(subscription.Action.Target));
        }

        static void Dispatch(ThreadOption threadOption, Action<TPayload> action, TPayload payload)
        {
            switch (threadOption)
            {
                case ThreadOption.UIThread:
                    DispatchOnUIThread(action, payload);
                    break;
                case ThreadOption.BackgroundThread:
                    ThreadPool.QueueUserWorkItem(state => action(payload));
                    break;
                default:
                    action(payload);
                    break;
            }
        }

        /// <summary>
        /// Kept apart from Dispatch so that only this method needs WPF's PresentationFramework.
        /// </summary>
        static void DispatchOnUIThread(Action<TPayload> action, TPayload payload)
        {
            var application = Application.Current;
            if (application != null)
                application.Dispatcher.BeginInvoke(action, payload);
            else
                action(payload);
        }

        class Subscription
        {
            public DelegateReference Action;
            public DelegateReference Filter;
            public ThreadOption ThreadOption;
            public SubscriptionToken Token;
        }
    }

    /// <summary>
    /// Holds a delegate strongly, or only its target weakly; Target rebuilds the delegate while the
    /// target lives and is null once it was collected.
    /// </summary>
    internal sealed class DelegateReference
    {
        readonly Delegate _delegate;
        readonly WeakReference _target;
        readonly MethodInfo _method;
        readonly Type _delegateType;

        public DelegateReference(Delegate @delegate, bool keepReferenceAlive)
        {
            if (keepReferenceAlive || @delegate.Target == null)
                _delegate = @delegate;
            else
            {
                _target = new WeakReference(@delegate.Target);
                _method = @delegate.Method;
                _delegateType = @delegate.GetType();
            }
        }

        public Delegate Target
        {
            get
            {
                if (_delegate != null)
                    return _delegate;
                var target = _target.Target;
                return target == null ? null : Delegate.CreateDelegate(_delegateType, target, _method);
            }
        }
    }
}
