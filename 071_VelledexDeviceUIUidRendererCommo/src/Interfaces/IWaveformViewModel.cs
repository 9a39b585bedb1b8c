/*
 * Describes one chart waveform: its labels, styling flags, line color and type, horizontal and
 * vertical axis view models, and three point collections for data, editable data and key points.
 * Asynchronous methods reload the data or parameters, or set up the editable data and subscribe to
 * it. A further method passes the visible ranges of both axes in one call.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    public interface IWaveformViewModel : IItemViewModelDataInitialization, ISubscribable, IDisposable
    {
        String Name { get; set; }
        String Label { get; set; }
        String Help { get; set; }
        String LegendLabel { get; set; }
        String LegendHelp { get; set; }
        Boolean Emphasis { get; set; }
        Boolean Validity { get; set; }
        Boolean Visibility { get; set; }
        UInt32 LineColor { get; set; }
        LineTypeEnum LineType { get; set; }
        IAxisViewModel HorizontalAxis { get; set; }
        IAxisViewModel VerticalAxis { get; set; }

        ItemCollection<IDataPoint> EditableDataPoints { get; set; }

        ItemCollection<IDataPoint> DataPoints { get; set; }

        ItemCollection<IDataPoint> KeyPoints { get; set; }

        bool HasExitActions { get; }

        /// <summary>
        /// Takes the waveform UID model as IUidBaseWaveform, the same type the factory registry
        /// builds view models from.
        /// </summary>
        void UpdateUid(IUidBaseWaveform uid);
        System.Threading.Tasks.Task UpdateWaveformDataAsync();

        System.Threading.Tasks.Task UpdateWaveformParametersAsync();
        System.Threading.Tasks.Task InitAndSubscribeEditableDataAsync();

        void SetHorizontalAxis(IAxisViewModel xAxis);
        void SetVerticalAxis(IAxisViewModel yAxis);
        /// <summary>
        /// Both ranges arrive together, so x and y can be applied in one step.
        /// </summary>
        System.Threading.Tasks.Task UpdateAxisVisibleRangeAsync(IAxisVisibleRange xAxisVisibleRange, IAxisVisibleRange yAxisVisibleRange);
    }
}
