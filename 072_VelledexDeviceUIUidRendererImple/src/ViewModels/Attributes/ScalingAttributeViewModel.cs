/*
 * Exposes a node's scaling attribute as a ScalingEnum, starting at Off and sending both initial
 * extraction and later updates through the same ExtractData logic.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Attributes
{
    public class ScalingAttributeViewModel : AttributeViewModelFacade
    {
        public ScalingAttributeViewModel(AggregateAttributeViewModel aggregateVm, ILogger logger, IEventAggregator eventAggregator)
            : base("Scaling", aggregateVm, logger, eventAggregator)
        {
           Data = ScalingEnum.Off;
        }

        protected override void NotifyDataUpdated(object dataValue)
        {
            ExtractData(dataValue);
        }

        /// <summary>
        /// A non-null value becomes On only when it equals On and Off otherwise; a null value
        /// leaves Data untouched if Status reports failure, and resets it to Off if Status
        /// succeeded.
        /// </summary>
        protected override void ExtractData(object scalingData)
        {
            if (scalingData != null)
            {
                Data = (ScalingEnum)scalingData == ScalingEnum.On ? ScalingEnum.On : ScalingEnum.Off;
                return;
            }

            if (!Status.IsSuccessful)
            {
                return;
            }

            Data = ScalingEnum.Off;
        }
    }
}
