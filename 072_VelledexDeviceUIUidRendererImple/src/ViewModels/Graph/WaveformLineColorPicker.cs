/*
 * Assigns line colours to waveforms from a palette kept per instance. An unset colour
 * (uint.MaxValue) maps to the palette entry at the waveform's order index. A set colour is kept
 * and removed from the palette, so each result depends on earlier calls.
 */
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using System.Collections.Generic;
using System.Linq;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels.Graph
{
  public class WaveformLineColorPicker : IWaveformLineColorPicker
  {
    private List<uint> _allColors;
    private uint Red = 0xFF0000;
    private uint Blue = 0x0000FF;
    private uint Purple = 0x800080;
    private uint Teal = 0x008080;
    private uint Navy = 0x000080;
    private uint Green = 0x00FF00;
    private uint Maroon = 0x800000;
    private uint DarkGreen = 0x008000;
    private uint LightBlue = 0x00F0f0;
    private uint Gray = 0x808080;
    private uint DarkGray = 0x808000;
    private uint Orange = 0xFFA500;
    private uint Yellow = 0xffff00;
    private uint Magenta = 0xff00ff;
    private uint White = 0xffffff;

    public WaveformLineColorPicker()
    {
      // The order of this list sets which colour each order index gets.
      _allColors = new List<uint>() { Red, DarkGreen, Blue, Purple, Magenta, Orange, Maroon, Yellow, LightBlue, Navy, Teal, DarkGray, Green, White, Gray };
    }

    public uint GetLineColorHexCodeAssignment(IWaveformViewModel waveform, int waveformOrderIndex)
    {
      uint lineColor = uint.MaxValue;
      uint colorToReturn = 0;
      switch (true)
      {
        case { } _ when waveform.LineColor == lineColor:
          {
            // An empty palette or an index past the end gives 0, and the waveform itself is never
            // updated here.
            if (_allColors.Count > 0 && waveformOrderIndex < _allColors.Count)
              colorToReturn = _allColors.ElementAt(waveformOrderIndex);
            return colorToReturn;
          }

        default:
          {
            colorToReturn = waveform.LineColor;
            // Removing Blue (index 2) makes index 2 yield Purple afterwards, while removing a
            // colour that is not in the list changes nothing.
            _allColors.Remove(colorToReturn);
            return waveform.LineColor;
          }
      }
    }
  }
}
