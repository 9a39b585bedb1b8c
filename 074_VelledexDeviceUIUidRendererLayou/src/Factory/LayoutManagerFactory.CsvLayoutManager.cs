/*
 * Builds a layout manager for one layout rule from a formatter over a sub-cell builder and a cell
 * collection builder over a CellItemAnalyzerFsm analyzer, all sharing the factory's logger and the
 * same rule.
 */
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.LayoutManager.CYVOVAN;
using Velledex.DeviceUI.UidRenderer.LayoutManager.CYVOVAN.CellBuilder;

namespace Velledex.DeviceUI.UidRenderer.LayoutManager.Factory
{
    public partial class LayoutManagerFactory
    {
        /// <summary>
        /// Builds the same formatter, cell builder and layout manager combination as the other
        /// creation methods.
        /// </summary>
        private ILayoutManager<ILayoutItem> CreateCsvLayoutManager(ILayoutRule layoutRule)
        {
            var layoutFormatter = new CyvovanLayoutFormatter(new SubCellBuilder(this.logger, layoutRule), this.logger, layoutRule);
            var cellBuilderAnalyzer = new CellCollectionBuilder<ILayoutItem>(new CellItemAnalyzerFsm(this.logger, layoutRule), this.logger);
            // The fully qualified name selects the LayoutManager class rather than the namespace
            // of the same name.
            return new UidRenderer.LayoutManager.LayoutManager(this.logger, layoutRule, layoutFormatter, cellBuilderAnalyzer);
        }
    }
}
