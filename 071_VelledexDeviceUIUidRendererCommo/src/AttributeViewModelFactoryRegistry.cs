using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common
{
    /// <summary>
    /// Basic implementation of the <see cref="IAttributeViewModelFactoryRegistry"/>.
    /// </summary>
    public class AttributeViewModelFactoryRegistry : IAttributeViewModelFactoryRegistry
    {
        /// <summary>
        /// The logger is assigned once in the constructor and is never null afterwards, so members
        /// can use it without a null check.
        /// </summary>
        private readonly ILogger _logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="AttributeViewModelFactoryRegistry"/> class.
        /// </summary>
        /// <param name="logger">The <see cref="ILogger"/> instance to use in this instance.</param>
        /// <exception cref="System.ArgumentNullException">If <paramref name="logger"/> is null.</exception>
        public AttributeViewModelFactoryRegistry(ILogger logger)
        {
            // A null logger is rejected here, so construction fails immediately rather than when
            // something later tries to log.
            if (logger == null)
            {
                throw new System.ArgumentNullException(nameof(logger));
            }
            _logger = logger;
        }
    }
}
