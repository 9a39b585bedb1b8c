/*
 * Turns a layout rule into a layout manager: the rule's LayoutFormatRule picks one of four private
 * builder methods. Each builder wires a CyvovanLayoutFormatter, with its SubCellBuilder, and a
 * CellCollectionBuilder, driven by a CellItemAnalyzerFsm, into a LayoutManager. The logger given
 * to the constructor is passed to every object these builders create. All four builders have
 * identical bodies, so any difference between the managers they return can come only from the rule
 * passed in. A null rule throws, while an unsupported format returns null.
 */
using System;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.LayoutManager.CYVOVAN;
using Velledex.DeviceUI.UidRenderer.LayoutManager.CYVOVAN.CellBuilder;

namespace Velledex.DeviceUI.UidRenderer.LayoutManager.Factory
{
    public partial class LayoutManagerFactory : ILayoutManagerFactory
    {
        private readonly ILogger logger;

        /// <summary>
        /// The logger is checked once here, so every builder below can pass this.logger on without
        /// checking it again.
        /// </summary>
        public LayoutManagerFactory(ILogger logger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            this.logger = logger;
        }

        public ILayoutManager<ILayoutItem> CreateLayoutManager(ILayoutRule layoutRule)
        {
            // The null case comes first because the inner switch reads
            // layoutRule.LayoutFormatRule, which would throw NullReferenceException on a null
            // rule.
            switch (layoutRule)
            {
                case null: throw new ArgumentNullException(nameof(layoutRule));
                default: switch (layoutRule.LayoutFormatRule)
                {
                    // These four grid formats share one layout manager.
                    case LayoutFormat.Default:
                    case LayoutFormat.Cyvovan:
                    case LayoutFormat.CyvovanWithNoRowbreaksAfterNonInlineImage:
                    case LayoutFormat.NonEddl:
                        return this.CreateCyvovanLayoutManager(layoutRule);
                    case LayoutFormat.Table:
                        return this.CreateCdapsLayoutManager(layoutRule);
                    case LayoutFormat.WriteAsOne:
                        return this.CreateCdasLayoutManager(layoutRule);
                    case LayoutFormat.Compare:
                        return this.CreateCsvLayoutManager(layoutRule);
                    case LayoutFormat.CriticalParameters:
                        return this.CreateEdvLayoutManager(layoutRule);
                    // NotDefined, BulkEdit and any value not listed return null rather than
                    // throwing, so callers must check the result before using it.
                    case LayoutFormat.NotDefined:
                    case LayoutFormat.BulkEdit:
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Each call builds fresh formatter, analyzer and manager instances, so managers from
        /// separate calls share only the factory's logger and whatever rule object the caller
        /// passes.
        /// </summary>
        private ILayoutManager<ILayoutItem> CreateEdvLayoutManager(ILayoutRule layoutRule)
        {
            // The sub-cell builder, the formatter and the state machine all get the same rule as
            // the manager, so all of them read one configuration.
            var layoutFormatter = new CyvovanLayoutFormatter(new SubCellBuilder(this.logger, layoutRule), this.logger, layoutRule);
            var cellBuilderAnalyzer = new CellCollectionBuilder<ILayoutItem>(new CellItemAnalyzerFsm(this.logger, layoutRule), this.logger);
            return new UidRenderer.LayoutManager.LayoutManager(this.logger, layoutRule, layoutFormatter, cellBuilderAnalyzer);
        }

        private ILayoutManager<ILayoutItem> CreateCdasLayoutManager(ILayoutRule layoutRule)
        {
            var layoutFormatter = new CyvovanLayoutFormatter(new SubCellBuilder(this.logger, layoutRule), this.logger, layoutRule);
            var cellBuilderAnalyzer = new CellCollectionBuilder<ILayoutItem>(new CellItemAnalyzerFsm(this.logger, layoutRule), this.logger);
            return new UidRenderer.LayoutManager.LayoutManager(this.logger, layoutRule, layoutFormatter, cellBuilderAnalyzer);
        }

        private ILayoutManager<ILayoutItem> CreateCdapsLayoutManager(ILayoutRule layoutRule)
        {
            var layoutFormatter = new CyvovanLayoutFormatter(new SubCellBuilder(this.logger, layoutRule), this.logger, layoutRule);
            var cellBuilderAnalyzer = new CellCollectionBuilder<ILayoutItem>(new CellItemAnalyzerFsm(this.logger, layoutRule), this.logger);
            return new UidRenderer.LayoutManager.LayoutManager(this.logger, layoutRule, layoutFormatter, cellBuilderAnalyzer);
        }

        private ILayoutManager<ILayoutItem> CreateCyvovanLayoutManager(ILayoutRule layoutRule)
        {
            var layoutFormatter = new CyvovanLayoutFormatter(new SubCellBuilder(this.logger, layoutRule), this.logger, layoutRule);
            var cellBuilderAnalyzer = new CellCollectionBuilder<ILayoutItem>(new CellItemAnalyzerFsm(this.logger, layoutRule), this.logger);
            return new UidRenderer.LayoutManager.LayoutManager(this.logger, layoutRule, layoutFormatter, cellBuilderAnalyzer);
        }
    }
}
