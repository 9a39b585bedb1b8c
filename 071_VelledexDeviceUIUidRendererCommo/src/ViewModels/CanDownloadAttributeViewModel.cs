/*
 * Exposes the CanDownload attribute as a value that falls back to false: each fetch goes through
 * the aggregate view model, stores the returned status and data, then raises a data-updated
 * notification.
 */
using System;
using System.Threading.Tasks;

using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    public class CanDownloadAttributeViewModel : AttributeViewModelFacade
    {
        public CanDownloadAttributeViewModel(AggregateAttributeViewModel aggregateVm, ILogger logger, IEventAggregator eventAggregator)
            : base("CanDownload", aggregateVm, logger, eventAggregator)
        {
            Data = false;
        }

        public async override Task<Tuple<bool, object>> GetDataAsync(bool bRefresh)
        {
            var tuple = await AggregateVm.GetDataAsync(Name, bRefresh);
            Status = tuple.Item1;

            Data = tuple.Item2 ?? false;

            // Listeners get the raw value, which may still be null, not the false fallback stored
            // in Data.
            NotifyDataUpdated(tuple.Item2);

            return new Tuple<bool, object>(Status.IsSuccessful, Data);
        }
    }
}
