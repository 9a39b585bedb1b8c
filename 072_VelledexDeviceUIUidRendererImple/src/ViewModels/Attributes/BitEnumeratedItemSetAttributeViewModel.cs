using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.Enumeration;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Attributes
{
    /// <summary>
    /// The item set of a bit-enumerated parameter (its bits and their descriptions). Once a
    /// display bit is set, only the item of that bit is shown.
    /// </summary>
    public class BitEnumeratedItemSetAttributeViewModel : AttributeViewModelFacade, IBitEnumeratedItemSetAttributeViewModelFilter
    {
        private object itemSet;
        private uint? displayBit;

        public BitEnumeratedItemSetAttributeViewModel(AggregateAttributeViewModel aggregateVm, ILogger logger, IEventAggregator eventAggregator)
            : base("BitEnumeratedItemSet", aggregateVm, logger, eventAggregator)
        {
        }

        /// <summary>Shows only the item of <paramref name="bitValueToDisplay"/> from now on.</summary>
        public void SetFilterDisplayBit(uint bitValueToDisplay)
        {
            displayBit = bitValueToDisplay;
            Data = Filter(itemSet);
        }

        protected override void ExtractData(object dataValue)
        {
            itemSet = dataValue;
            Data = Filter(dataValue);
        }

        /// <summary>The whole set, or the items of the display bit once one is set.</summary>
        private object Filter(object set)
        {
            if (displayBit == null || !(set is IEnumerable items) || set is string)
            {
                return set;
            }

            return items.OfType<EnumeratedItem>().Where(item => item.Value == displayBit.Value).ToList();
        }
    }
}
