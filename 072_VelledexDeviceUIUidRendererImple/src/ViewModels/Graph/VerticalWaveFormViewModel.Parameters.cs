using System.Threading.Tasks;
using Velledex.CCS.Async;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Graph
{
    /// <summary>
    /// The vertical waveform's waveform parameters: a vertical line is edited through its X value
    /// only; its editable points tell the waveform when they changed.
    /// </summary>
    public partial class VerticalWaveFormViewModel : IDataPointUpdatedNotifcationCallback
    {
        /// <summary>
        /// After the init or the refresh actions succeeded, reads the editable X value again,
        /// rebuilds the editable point from it and follows its changes.
        /// </summary>
        public override async Task UpdateWaveformParametersAsync()
        {
            if (this._isInitActionSuccess || this._isRefreshActionSuccess)
            {
                await this.InitializeParameterDataPointsAsync(this.EditableDataPointXValueList);
                this.EditableDataPoints = (ItemCollection<IDataPoint>)this.GetEditableDataPoints();
                this.SubscribeParameterDataPointsAsync(this.EditableDataPointXValueList).FireAndForget();
            }
        }

        /// <summary>
        /// Reads the waveform's X value list from the node into the editable list (as editable
        /// parameters when <paramref name="isEditable"/> is set); a failed read keeps the list.
        /// </summary>
        private async Task LoadWaveformParametersAsync(bool isEditable)
        {
            if (this.UidBaseWaveform is IUidVerticalWaveform waveform)
            {
                this.EditableDataPointXValueList = await this.ExtractPointsFromListAsync(waveform.GetDataPointXValueList(), isEditable) ?? this.EditableDataPointXValueList;
            }
        }
    }
}
