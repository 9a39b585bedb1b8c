using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Status = Velledex.CCS.Common.Status.Status;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Graph
{
    /// <summary>
    /// A read-only waveform point that is a parameter: its value is read from the device, and the
    /// waveform is told when it has been.
    /// </summary>
    public class ParameterDataPoint : IParameterDataPoint
    {
        public ParameterDataPoint(IUidParameter uidParameter, ILogger logger)
        {
            UidParameter = uidParameter;
            Value = new SimpleValueAttributeViewModel(uidParameter, logger);
        }

        public ISimpleValueAttributeViewModel Value { get; set; }

        public IUidParameter UidParameter { get; }

        public IDataPointUpdatedNotifcationCallback DataPointUpdatedNotificationCallback { get; set; }

        /// <summary>Reads the parameter's value and tells the waveform.</summary>
        public async Task<Status> InitializeDataAsync()
        {
            var status = await Value.GetDataAsync();
            DataPointUpdatedNotificationCallback?.NotifyDataPointUpdated();
            return status;
        }
    }
}
