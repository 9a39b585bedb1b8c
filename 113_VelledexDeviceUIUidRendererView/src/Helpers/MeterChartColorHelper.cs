/*
 * Picks a chart color hex string for a label from a fixed 15-entry palette and skips colors
 * already in use. One shared Instance is created lazily under a double-checked lock. Its
 * currentLabel and colorIndex carry over between AssignColor calls, so repeated calls with the
 * same label step forward through the palette, while a new label restarts at index 0.
 */
using System.Collections.Generic;
using System.Linq;

namespace Velledex.DeviceUI.UidRenderer.View.Helpers
{
    public sealed class MeterChartColorHelper
    {
        private Dictionary<int, string> _predefinedColors;
        private string currentLabel;
        private int colorIndex;
        private static readonly object _syncRoot = new object();
        private static MeterChartColorHelper _instance = null;

        public static MeterChartColorHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                        {
                            _instance = new MeterChartColorHelper();
                        }
                    }
                }
                return _instance;
            }
        }

        public MeterChartColorHelper()
        {
            // Keys 0 to 14 set the palette order; insertion order doesn't matter because every
            // lookup goes by key.
            _predefinedColors = new Dictionary<int, string>();
            _predefinedColors[0] = "#FF0000";
            _predefinedColors[1] = "#008000";
            _predefinedColors[2] = "#0000FF";
            _predefinedColors[3] = "#800080";
            _predefinedColors[4] = "#FF00FF";
            _predefinedColors[11] = "#808000";
            _predefinedColors[6] = "#800000";
            _predefinedColors[9] = "#000080";
            _predefinedColors[10] = "#008080";
            _predefinedColors[5] = "#FFA500";
            _predefinedColors[8] = "#00FFFF";
            _predefinedColors[12] = "#00FF00";
            _predefinedColors[7] = "#FFFF00";
            _predefinedColors[14] = "#808080";
            _predefinedColors[13] = "#FFFFFF";
        }

        public string AssignColor(string label, string intColor, List<string> usedColors)
        {
            var availableColors = new Dictionary<int, string>(_predefinedColors);
            var sameLableIndex = new List<int>();
            foreach (string color in usedColors)
            {
                // A palette entry is dropped if its value contains a used color as a
                // case-sensitive substring, and its key is remembered so the search below steps
                // over it.
                foreach (var handle in availableColors.Where(p => p.Value.Contains(color)).ToList())
                {
                    availableColors.Remove(handle.Key);
                    sameLableIndex.Add(handle.Key);
                }
            }
            if (label != currentLabel)
            {
                currentLabel = label;
                colorIndex = 0;
            }
            else
            {
                // The index counts up to 15 before it wraps back to 0.
                if (colorIndex >= 15)
                {
                    colorIndex = 0;
                }
                else
                {
                    colorIndex++;
                }
            }
            // Tries at most 15 indexes from colorIndex onward and leaves colorIndex on the index
            // it returns. Example: a new label with usedColors ["#FF0000"] starts at index 0,
            // which is taken, so index 1 returns "#008000". A free index with no palette entry, or
            // 15 taken indexes in a row, yields "#000000".
            for (var i = 0; i < 15; i++)
            {
                if (!sameLableIndex.Contains(colorIndex))
                {
                    if (availableColors.TryGetValue(colorIndex, out var remainingColor))
                    {
                        return remainingColor;
                    }
                    else
                    {
                        return "#000000";
                    }
                }
                if (colorIndex >= 15)
                {
                    colorIndex = 0;
                }
                else
                {
                    colorIndex++;
                }
            }
            return "#000000";
        }

    }
}
