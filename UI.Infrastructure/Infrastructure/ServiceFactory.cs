/*
 * The application's service locator. It owns the Unity container in which the shell registers its
 * services and modules register their types, and the event aggregator through which the parts talk.
 * The shortcuts (Layout, StandardDialogs, ...) resolve the registered service of that interface.
 * Shutdown disposes the container (and with it the services it holds) and starts a fresh one.
 */
using System;
using System.Collections.Generic;
using Agilent.CyvaVik.UI.Infrastructure.Services;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Unity;

namespace Agilent.CyvaVik.UI.Infrastructure
{
    public static class ServiceFactory
    {
        static readonly object Sync = new object();
        static IUnityContainer _container;

        static IUnityContainer Container
        {
            get
            {
                lock (Sync)
                {
                    if (_container == null)
                    {
                        _container = new UnityContainer();
                        _container.RegisterInstance<IEventAggregator>(new EventAggregator());
                    }
                    return _container;
                }
            }
        }

        public static IEventAggregator Events
        {
            get { return Get<IEventAggregator>(); }
        }

        public static ILayoutService Layout
        {
            get { return Get<ILayoutService>(); }
        }

        public static IStandardDialogService StandardDialogs
        {
            get { return Get<IStandardDialogService>(); }
        }

        public static IUserDialogService UserDialogs
        {
            get { return Get<IUserDialogService>(); }
        }

        public static ILongOperationService LongOperation
        {
            get { return Get<ILongOperationService>(); }
        }

        public static T Get<T>()
        {
            return Container.Resolve<T>();
        }

        public static T Get<T>(string name)
        {
            return Container.Resolve<T>(name);
        }

        /// <summary>Every instance registered under a name for <typeparamref name="T"/>.</summary>
        public static IEnumerable<T> GetAll<T>()
        {
            return Container.ResolveAll<T>();
        }

        public static void RegisterInstance<T>(T instance)
        {
            Container.RegisterInstance(instance);
        }

        public static void RegisterInstance<T>(string name, T instance)
        {
            Container.RegisterInstance(name, instance);
        }

        public static void RegisterType<TFrom, TTo>() where TTo : TFrom
        {
            RegisterType<TFrom, TTo>(false);
        }

        /// <summary>With <paramref name="singleton"/> set, one instance is built on first use and kept.</summary>
        public static void RegisterType<TFrom, TTo>(bool singleton) where TTo : TFrom
        {
            if (singleton)
                Container.RegisterType<TFrom, TTo>(new ContainerControlledLifetimeManager());
            else
                Container.RegisterType<TFrom, TTo>();
        }

        /// <summary>Each Get of <typeparamref name="T"/> builds a new instance through <paramref name="factory"/>.</summary>
        public static void RegisterFactory<T>(Func<T> factory)
        {
            Container.RegisterType<T>(new InjectionFactory(container => factory()));
        }

        public static void Shutdown()
        {
            IUnityContainer container;
            lock (Sync)
            {
                container = _container;
                _container = null;
            }
            if (container != null)
                container.Dispose();
        }
    }
}
