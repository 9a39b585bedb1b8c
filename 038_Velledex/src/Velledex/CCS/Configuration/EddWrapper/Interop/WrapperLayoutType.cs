namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    /// <summary>
    /// Enum defines optimized column width.
    /// </summary>
    public enum WrapperLayoutType
    {
        /// <summary>
        /// No column width specified.
        /// </summary>
        NoColumnWidthSpecified,

        /// <summary>
        /// All table columns are set to the same width.
        /// </summary>
        EqualColumnWidth,

        /// <summary>
        /// Column widths are optimized based on column data widths.
        /// </summary>
        OptimizedColumnWidth,
        Normal,
        ESAV,
        File,
    }
}
