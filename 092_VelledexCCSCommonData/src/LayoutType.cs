/*
 * Layout kinds valued by position, from NoColumnWidthSpecified at 0 to File at 5.
 */
namespace Velledex.CCS.Common.Data
{
    public enum LayoutType
    {
        NoColumnWidthSpecified,
        EqualColumnWidth,
        OptimizedColumnWidth,
        Normal,
        ESAV,
        File,
    }
}
