/*
 * Assigns line types to waveforms from a list kept per instance, treating Line10Sec as unassigned.
 * A waveform with any other type keeps it, and that type leaves the list. An unassigned waveform
 * takes the entry at its order index, which is written back onto the waveform.
 */
using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Graph
{
  public class WaveformLineTypePicker : IWaveformLineTypePicker
  {
    private List<LineTypeEnum> _lineTypes;

    public WaveformLineTypePicker()
    {
      _lineTypes = new List<LineTypeEnum>() { LineTypeEnum.Line1Sec, LineTypeEnum.Line5Min, LineTypeEnum.Line15Min, LineTypeEnum.Line30Min, LineTypeEnum.Line1Hr, LineTypeEnum.Line24Hr, LineTypeEnum.Line1Min, LineTypeEnum.Line30Sec, LineTypeEnum.Line15Sec, LineTypeEnum.Line10Sec };
    }

    public LineTypeEnum GetLineTypeAssignment(IWaveformViewModel waveform,int waveformOrderIndex)
    {
      LineTypeEnum lineType = LineTypeEnum.Line10Sec;
      switch (true)
      {
        case { } _ when waveform.LineType != lineType:
          {
            // Removing Line5Min, for example, makes index 1 give Line15Min later.
            _lineTypes.Remove(waveform.LineType);
            return waveform.LineType;
          }

        // An empty list or an index past the end returns Line10Sec unchanged.
        case { } _ when (_lineTypes.Count <= 0) || (waveformOrderIndex >= _lineTypes.Count):
          {
            return waveform.LineType;
          }

        default:
          {
            waveform.LineType = _lineTypes.ElementAt(waveformOrderIndex);
            return waveform.LineType;
          }
      }
    }
  }
}
