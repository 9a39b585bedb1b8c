/*
 * Builds the communication stack by hand, constructing each dependency in order and exposing the
 * results through properties. Configurations feed the instance factory, which feeds the HSI
 * manager. The lock manager feeds a lock checker, which the request validator uses. The validator,
 * HSI manager and logger make up the communication manager. All four properties stay null until
 * CreateWithoutContainer runs.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Communication.Common.Implementation;
using Velledex.CCS.Communication.Common.Interfaces;
using Velledex.CCS.Communication.Hsi.Common;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Implementation;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Communication.LockingManager.Implementation;
using Velledex.CCS.Communication.LockingManager.Interfaces;
using Velledex.CCS.Communication.Validator.Implementation;
using Velledex.CCS.Communication.Validator.Interfaces;
using Velledex.CCS.HsiServices.Interfaces;

namespace Velledex.CCS.Communication.Bootstrapping
{
    public class CommunicationManagerBootstrapper
    {
        /// <summary>
        /// Call this before reading any property; each call replaces all four with new instances.
        /// </summary>
        public void CreateWithoutContainer(ILogger logger, IHsiResolver resolver, IEnumerable<IHsiProvider> providers,
            INotificationService notificationService)
        {
            var hsiConfigurations = new HsiConfigurations(new HsiConfigurationFactory());
            var hsiInstanceFactory = new HsiInstanceFactory(resolver, hsiConfigurations, providers, logger);
            var hsiManager = new HsiManager(hsiInstanceFactory);
            // Assigned before the checker is built, so the checker and this property share one
            // lock manager instance.
            CommunicationLockManager = new CommunicationLockingManager(notificationService);
            var lockChecker = new LockStatusChecker(CommunicationLockManager);
            var communicationManager = new CommunicationManager(new RequestValidator(lockChecker), hsiManager, logger);

            CommunicationManager = communicationManager;
            HsiInstanceFactory = hsiInstanceFactory;
            HsiConfigurations = hsiConfigurations;
        }

        public IHsiConfigurations HsiConfigurations { get; set; }
        public IHsiInstanceFactory HsiInstanceFactory { get; set; }
        public ICommunicationManager CommunicationManager { get; set; }
        /// <summary>
        /// Only this class can set it, while callers may replace the other three properties.
        /// </summary>
        public ICommunicationLockingManager CommunicationLockManager { get; private set; }
    }
}
