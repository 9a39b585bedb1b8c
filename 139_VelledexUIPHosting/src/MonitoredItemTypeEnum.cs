namespace Velledex.UIPHosting
{
    /// <summary>
    /// Kinds of monitored items. The numbers are explicit and may be stored or exchanged, so
    /// existing values must keep their numbers and new kinds should take new numbers. Unknown is
    /// zero, which makes it the default of an unset field.
    /// </summary>
    public enum MonitoredItemTypeEnum
    {
        /// <summary>
        /// The Unknown
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// The uid
        /// </summary>
        Uid = 1,
        /// <summary>
        /// The Menu
        /// </summary>
        Menu = 2,
        /// <summary>
        /// The Chart
        /// </summary>
        Chart = 3,
        /// <summary>
        /// The Graph
        /// </summary>
        Graph = 4,
        /// <summary>
        /// The Grid
        /// </summary>
        Grid = 5,
        /// <summary>
        /// The axis
        /// </summary>
        Axis = 6,
        /// <summary>
        /// The waveform vector
        /// </summary>
        WaveformVector = 7,
        /// <summary>
        /// The Variable
        /// </summary>
        Variable = 8,
        /// <summary>
        /// The Bit
        /// </summary>
        Bit = 9,
        /// <summary>
        /// The Action
        /// </summary>
        Action = 10,
        /// <summary>
        /// The image
        /// </summary>
        Image = 11,
        /// <summary>
        /// The Text
        /// </summary>
        Text = 12,
        /// <summary>
        /// The row break
        /// </summary>
        RowBreak = 13,
        /// <summary>
        /// The column break
        /// </summary>
        ColumnBreak = 14,
        /// <summary>
        /// The Separator
        /// </summary>
        Separator = 15,
        /// <summary>
        /// The Plugin
        /// </summary>
        Plugin = 16,
        /// <summary>
        /// The generic
        /// </summary>
        Generic = 17,
    }
}
