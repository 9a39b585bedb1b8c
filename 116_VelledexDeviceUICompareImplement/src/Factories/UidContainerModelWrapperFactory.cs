/*
 * Chooses a wrapper model for a UID element by its runtime type and passes each wrapper the
 * logger. Grid wrappers also receive the label provider, which is stored when the factory is
 * constructed and exposed as a read-only property.
 */
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.Compare.Common.Models;
using Velledex.DeviceUI.Compare.Implementation.Models;
using Velledex.DeviceUI.Compare.Interfaces;
using System;

namespace Velledex.DeviceUI.Compare.Implementation.Factories
{
    public class UidContainerModelWrapperFactory : IUidModelWrapperFactory
    {
        private readonly ILogger _logger;

        public IParameterCompareLabelProvider ParameterCompareLabelProvider { get; private set; }

        public UidContainerModelWrapperFactory(ILogger logger, IParameterCompareLabelProvider prameterLabelProvider)
        {
            if (logger == null)
                throw new ArgumentNullException(nameof(logger));

            if (prameterLabelProvider == null)
                throw new ArgumentNullException(nameof(prameterLabelProvider));

            _logger = logger;
            ParameterCompareLabelProvider = prameterLabelProvider;
        }

        public IUidBaseWrapper CreateModelWrapper(IUidBase uidModel)
        {
	        // Cases are tried in order and the first match wins. A null model yields
	        // EmptyUidModel, and a model implementing both IUidParameter and IUidGrid becomes a
	        // UidParameterModel. Any type not listed falls through to UidContainerModel.
	        return uidModel switch
	        {
		        null => new EmptyUidModel(),
		        IUidParameter => new UidParameterModel(uidModel, _logger),
		        IUidEditDisplay => new EditDisplayContainerModel(uidModel, _logger),
		        IUidGrid => new GridContainerModel(uidModel, _logger, ParameterCompareLabelProvider),
		        _ => new UidContainerModel(uidModel, _logger)
	        };
        }
    }
}
