/*
 * Exposes a node's units attribute as display text, converting each received value through
 * CommonConverter and flagging an error when no value arrives.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Helpers;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Attributes
{
    public class UnitsAttributeViewModel : AttributeViewModelFacade
    {
        public UnitsAttributeViewModel(AggregateAttributeViewModel aggregateVm, ILogger logger, IEventAggregator eventAggregator)
            : base("Units", aggregateVm, logger, eventAggregator)
        {
        }

        /// <summary>
        /// On null the error flag is set but Data keeps its previous text; a later non-null value
        /// replaces the text and clears the flag.
        /// </summary>
        protected override void ExtractData(object unitData)
        {
            if (unitData != null)
            {
                Data = CommonConverter.CcsUnitsToStringConverter(unitData);
                SetIsError(false);
            }
            else
            {
                SetIsError(true);
            }
        }

        protected override void NotifyDataUpdated(object dataValue)
        {
            ExtractData(dataValue);
        }
    }
}
