using System;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    /// <summary>
    /// An attribute whose data the user (or the renderer) may overrule before it is written: the
    /// overruled data is held here, with the data it replaced, until it is written, reverted or
    /// dropped. Reads from the node do not replace overruled data.
    /// </summary>
    public class OverruleDataAttributeViewModel : AttributeViewModelFacade, IOverruleDataAttributeViewModel, IModifiableAttributeViewModel
    {
        private bool isValid = true;

        public OverruleDataAttributeViewModel(string name, AggregateAttributeViewModel aggregateVm, ILogger logger, IEventAggregator eventAggregator)
            : base(name, aggregateVm, logger, eventAggregator)
        {
        }

        /// <summary>The data before the last overrule (the one a revert returns to).</summary>
        protected object CachedLastData { get; set; }

        /// <summary>True while the data is overruled.</summary>
        protected bool CachedIsDataOverruled { get; set; }

        /// <summary>False after a value was refused (parsing, range or write).</summary>
        public bool IsValid => isValid;

        /// <inheritdoc/>
        public void SetValidity(bool isValid)
        {
            if (this.isValid == isValid)
            {
                return;
            }

            this.isValid = isValid;
            OnPropertyChanged(nameof(IsValid));
        }

        /// <summary>
        /// Overrules the data: the current data is kept to revert to, the new one is shown.
        /// </summary>
        public void SetData(object data)
        {
            if (!CachedIsDataOverruled)
            {
                CachedLastData = Data;
            }

            CachedIsDataOverruled = true;
            Data = data;
        }

        /// <inheritdoc/>
        public void RevertToPreviousValue()
        {
            Data = CachedLastData;
            CachedIsDataOverruled = false;
        }

        /// <summary>
        /// Drops the overruled data and shows the data last read again.
        /// </summary>
        public void RemoveOverruledData()
        {
            if (!CachedIsDataOverruled)
            {
                return;
            }

            CachedIsDataOverruled = false;
            Data = CachedLastData;
        }

        /// <summary>
        /// Reads the data again from the node.
        /// </summary>
        public virtual void RefreshValue()
        {
            _ = GetDataAsync(true);
        }

        /// <inheritdoc/>
        public bool IsCurrentDataEqualToCache()
        {
            return Equals(Data, CachedLastData);
        }

        /// <summary>
        /// Writes the attribute to the node; on success the written data is no longer overruled.
        /// </summary>
        public async Task<Status> SetDataAsync(AttributeValue value)
        {
            Status result = await AggregateVm.SetDataAsync(value);
            if (result != null && result.IsSuccessful)
            {
                CachedLastData = Data;
                CachedIsDataOverruled = false;
            }

            return result;
        }

        /// <summary>
        /// New data from the node is taken unless the data is overruled; the last read data is
        /// kept either way.
        /// </summary>
        protected override void NotifyDataUpdated(object dataValue)
        {
            if (CachedIsDataOverruled)
            {
                CachedLastData = dataValue;
                return;
            }

            ExtractData(dataValue);
            CachedLastData = Data;
        }
    }
}
