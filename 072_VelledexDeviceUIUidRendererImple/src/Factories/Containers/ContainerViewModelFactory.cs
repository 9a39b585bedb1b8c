/*
 * Provides the base for container view model factories, generic in the node type each subclass
 * accepts. The constructor rejects a null for any of its four dependencies and stores them in
 * read-only protected fields. Subclasses pass those fields on to the view models they build in
 * CreateItemViewModel.
 */
using System;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.Factories.Containers
{
    public abstract class ContainerViewModelFactory<T> : IItemViewModelFactory<T>
    {
        protected readonly ILogger Logger;
        protected readonly IActionNotificationService HostActionNotificationService;
        protected readonly ILayoutManagerFactory LayoutManagerFactory;
        /// <summary>
        /// Held here for subclasses; among the factories shown, only the page factory passes a
        /// label provider on to its view model.
        /// </summary>
        protected readonly IContainerDefaultLabelProvider ContainerDefaultLabelProvider;

        public abstract IItemViewModel CreateItemViewModel(T uidBaseNode);

        protected ContainerViewModelFactory(IActionNotificationService hostActionNotificationService,
                                            IContainerDefaultLabelProvider containerDefaultLabelProvider,
                                            ILogger logger, ILayoutManagerFactory layoutManagerFactory)
        {
            // The checks run in a different order from the parameters, and the first null found
            // decides which parameter the ArgumentNullException names. For example, if both the
            // logger and the label provider are null, the exception names logger.
            if (hostActionNotificationService == null)
            {
                throw new ArgumentNullException("hostActionNotificationService");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            if (layoutManagerFactory == null)
            {
                throw new ArgumentNullException("layoutManagerFactory");
            }

            if (containerDefaultLabelProvider == null)
            {
                throw new ArgumentNullException("containerDefaultLabelProvider");
            }
            
            LayoutManagerFactory = layoutManagerFactory;
            HostActionNotificationService = hostActionNotificationService;
            Logger = logger;
            ContainerDefaultLabelProvider = containerDefaultLabelProvider;
        }
    }
}
