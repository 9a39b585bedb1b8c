using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.Utilities.Common.ViewModels;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Graph
{
    /// <summary>
    /// One point of a waveform: its X and Y value, each a number or a parameter (data point or
    /// editable parameter view model) holding the value.
    /// </summary>
    public class DataPointViewModel : BaseViewModel, IDataPoint
    {
        private object xValue;
        private object yValue;

        public DataPointViewModel(object xValue, object yValue, ILogger logger)
            : base(logger)
        {
            this.xValue = xValue;
            this.yValue = yValue;
        }

        public object XValue
        {
            get => xValue;
            set => RaiseAndSetIfChanged(nameof(XValue), ref xValue, value);
        }

        public object YValue
        {
            get => yValue;
            set => RaiseAndSetIfChanged(nameof(YValue), ref yValue, value);
        }
    }
}
