// Stand-in for Prism's Prism.Unity bootstrapper (not served here), on the served Unity 5 and
// CommonServiceLocator 2 packages: only the members this program calls.
using System;
using System.Collections.Generic;
using System.Windows;
using CommonServiceLocator;
using Prism.Events;
using Unity;

namespace Prism.Unity
{
    /// <summary>
    /// Run makes the container, registers one event aggregator under its interface and its class,
    /// points the service locator at the container, then creates and initialises the shell.
    /// </summary>
    public abstract class UnityBootstrapper
    {
        public IUnityContainer Container { get; private set; }

        public DependencyObject Shell { get; private set; }

        public void Run()
        {
            Container = new UnityContainer();
            var eventAggregator = new EventAggregator();
            Container.RegisterInstance<IEventAggregator>(eventAggregator);
            Container.RegisterInstance(eventAggregator);
            var locator = new UnityServiceLocator(Container);
            ServiceLocator.SetLocatorProvider(() => locator);

            Shell = CreateShell();
            if (Shell != null)
            {
                InitializeShell();
            }
            InitializeModules();
        }

        protected virtual DependencyObject CreateShell()
        {
            return null;
        }

        protected virtual void InitializeShell()
        {
        }

        protected virtual void InitializeModules()
        {
        }

        private class UnityServiceLocator : ServiceLocatorImplBase
        {
            private readonly IUnityContainer container;

            public UnityServiceLocator(IUnityContainer container)
            {
                this.container = container;
            }

            protected override object DoGetInstance(Type serviceType, string key)
            {
                return container.Resolve(serviceType, key);
            }

            protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
            {
                return container.ResolveAll(serviceType);
            }
        }
    }
}
