/*
 * Creates InProcUipLauncher instances that all share one handler factory and one lock manager
 * factory, each checked as non-null once at construction.
 */
using System;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.UipHosting.Interfaces;

namespace Velledex.CCS.UipHosting.InProc.Handler
{
    public class UipLauncherFactory : IUipLauncherFactory
    {
        private readonly ILogger _logger;
        private readonly IUipHandlerFactory _uipHandlerFactory;
        private readonly ILockManagerFactory _lockManagerFactory;

        public UipLauncherFactory(IUipHandlerFactory uipHandlerFactory, ILogger logger, ILockManagerFactory lockManagerFactory)
        {
            if (uipHandlerFactory == null)
            {
                throw new ArgumentNullException("uipHandlerFactory");
            }
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            if (lockManagerFactory == null)
            {
                throw new ArgumentNullException("lockManagerFactory");
            }

            _logger = logger;
            _uipHandlerFactory = uipHandlerFactory;
            _lockManagerFactory = lockManagerFactory;
        }

        /// <summary>
        /// Each call returns a new launcher with its own empty set of open handlers, so a device
        /// already open through one launcher is not found by another.
        /// </summary>
        public IUipLauncher Create()
        {
            return new InProcUipLauncher(_uipHandlerFactory, _logger, _lockManagerFactory);
        }
    }
}
