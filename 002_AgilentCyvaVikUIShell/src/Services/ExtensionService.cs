/*
 * Registers and looks up view part extensions in the shared Unity container, keyed by an
 * application key. An extension can be registered as a type, built by the container on lookup, or
 * as a ready instance; a failed lookup gives null instead of an exception.
 */
using Agilent.CyvaVik.UI.Infrastructure;
using Agilent.CyvaVik.UI.Services;
using Microsoft.Practices.Unity;

namespace Agilent.CyvaVik.UI.Shell.Services
{
    internal class ExtensionService: IExtensionService
    {
        /// <summary>
        /// The container obtained from ServiceFactory when the service is built, so all
        /// registrations land in that shared container.
        /// </summary>
        private readonly IUnityContainer _container;

        internal ExtensionService()
        {
            _container = ServiceFactory.Get<IUnityContainer>();
        }

        /// <summary>
        /// Registers the extension.
        /// </summary>
        /// <typeparam name="TViewPartExtension">The type of the view part extension.</typeparam>
        /// <typeparam name="TViewPartExtensionInstance">The type of the view part extension instance.</typeparam>
        /// <param name="applicationKey">The application key.</param>
        public void RegisterExtension<TViewPartExtension, TViewPartExtensionInstance>(string applicationKey) 
            where TViewPartExtension : class, IViewPartExtension 
            where TViewPartExtensionInstance : TViewPartExtension
        {
           // A registration by type and name lets Unity build a new TViewPartExtensionInstance on
           // each lookup, as no lifetime manager is given.
           _container.RegisterType<TViewPartExtension, TViewPartExtensionInstance>(applicationKey);
        }

        /// <summary>
        /// Registers the extension.
        /// </summary>
        /// <typeparam name="TViewPartExtension">The type of the view part extension.</typeparam>
        /// <param name="applicationKey">The application key.</param>
        /// <param name="instance">The instance.</param>
        public void RegisterExtension<TViewPartExtension>(string applicationKey, TViewPartExtension instance) 
            where TViewPartExtension : class, IViewPartExtension
        {
            // With an instance registration every lookup for this key returns that same object.
            _container.RegisterInstance(applicationKey, instance);
        }

        /// <summary>
        /// Gets the extension.
        /// </summary>
        /// <typeparam name="TViewPartExtension">The type of the view part extension.</typeparam>
        /// <param name="applicationKey">The application key.</param>
        /// <returns></returns>
        public TViewPartExtension GetExtension<TViewPartExtension>(string applicationKey) 
            where TViewPartExtension: class, IViewPartExtension
        {
            try
            {
                // The key is the registration name, so the same extension type can have a
                // different implementation for each application key.
                return _container.Resolve<TViewPartExtension>(applicationKey);
            }
            catch (ResolutionFailedException ex)
            {
                // A missing registration is logged at verbose level only, since having no
                // extension for a key is a valid outcome.
                Logger.Verbose("Not resolved {0}:{1}", ex.TypeRequested, ex.NameRequested);
                // Callers must treat null as no extension registered for this key.
                return null;
            }
        }
    }
}
