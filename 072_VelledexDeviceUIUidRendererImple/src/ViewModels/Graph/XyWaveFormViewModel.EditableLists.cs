using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Graph
{
    /// <summary>
    /// The XY waveform's editable point lists, read from the node as editable parameters; its
    /// editable points tell the waveform when they changed.
    /// </summary>
    public partial class XyWaveFormViewModel : IDataPointUpdatedNotifcationCallback
    {
        /// <summary>Reads the X values of the points as editable parameters (a failed read keeps the list).</summary>
        private async Task UpdateEditableDataPointXValueListAsync()
        {
            if (UidBaseWaveform is IUidXyWaveform waveform)
            {
                EditableDataPointXValueList = await ExtractPointsFromListAsync(waveform.GetDataPointXValueList(), true, NumberOfPoints) ?? EditableDataPointXValueList;
            }
        }

        /// <summary>Reads the Y values of the points as editable parameters (a failed read keeps the list).</summary>
        private async Task UpdateEditableDataPointYValueListAsync()
        {
            if (UidBaseWaveform is IUidXyWaveform waveform)
            {
                EditableDataPointYValueList = await ExtractPointsFromListAsync(waveform.GetDataPointYValueList(), true, NumberOfPoints) ?? EditableDataPointYValueList;
            }
        }
    }
}
