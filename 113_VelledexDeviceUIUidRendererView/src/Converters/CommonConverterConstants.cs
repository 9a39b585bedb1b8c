namespace Velledex.DeviceUI.UidRenderer.View.Converters
{
    /// <summary>
    /// This class defines various constants used for converters
    /// </summary>
    public static class CommonConverterConstants
    {
        /// <summary>
        /// Views bar chart borders
        /// </summary>
        public struct ChartBorders
        {
            /// <summary>
            /// Bar chart border thickness for thin scale ticks
            /// </summary>
            public const double BarScaleBorderThin = 0.5;

            /// <summary>
            /// Bar chart border thickness for thick scale ticks
            /// </summary>
            public const double BarScaleBorderThick = 3;
        }
    }
}
