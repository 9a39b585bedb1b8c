/*
 * Exposes a chart element's bookmark, label, help text, validity, chart type and visibility
 * through typed results. The constructor hands one getter of the wrapped chart per property to the
 * result converter and keeps each object it returns. Each public getter later gives its stored
 * object back to the same converter, naming the type to read it as. No later call changes the
 * stored objects.
 */
namespace Velledex.CCS.Client.Implementation
{
    using Interfaces;
    using Interfaces.Results;
    using Common.Data;
    using Common.Logging.Interfaces;
    using InformationModel.Interfaces;

    public class ChartContent : ContentUidLayout<IUidChartContent>, IUidChart
    {
        /// <summary>
        /// Each field holds only what the converter returned, typed as object, so the getter
        /// reading it must ask for the matching type: string, bool or ChartTypeEnum.
        /// </summary>
        private readonly object bookmark;
        private readonly object label;
        private readonly object help;
        private readonly object validity;
        private readonly object chartType;
        private readonly object visibility;

        public ChartContent(
            ChartT chart,
            IActivityManager activityManager,
            ISubscriptionActivityManager subscriptionActivityManager,
            IModelContext modelContext,
            IBaseTFactory baseTFactory,
            ILogger logger,
            IUidResultConverter resultConverter,
            IUidContentPublishMediatorProvider publishMediatorProvider,
            SystemId systemId)
            : base(chart, activityManager, subscriptionActivityManager, modelContext, baseTFactory, logger, resultConverter, publishMediatorProvider, systemId)
        {
            // These lines pass method groups as delegates rather than calling them here. Five of
            // them cast the chart to SubUidElementT, so a chart of any other type makes the
            // constructor throw InvalidCastException.
            this.bookmark = this.GetResultConverter().ConvertFromFunc(((SubUidElementT)chart).GetBookmark, modelContext, systemId);
            this.label = this.GetResultConverter().ConvertFromFunc(((SubUidElementT)chart).GetLabel, modelContext, systemId);
            this.help = this.GetResultConverter().ConvertFromFunc(((SubUidElementT)chart).GetHelp, modelContext, systemId);
            this.validity = this.GetResultConverter().ConvertFromFunc(((SubUidElementT)chart).GetValidity, modelContext, systemId);
            // Only the chart-type getter is taken from ChartT itself.
            this.chartType = this.GetResultConverter().ConvertFromFunc(chart.GetChartType, modelContext, systemId);
            this.visibility = this.GetResultConverter().ConvertFromFunc(((SubUidElementT)chart).GetVisibility, modelContext, systemId);
        }

        /// <summary>
        /// Overrides the base bookmark lookup and reads the value captured at construction instead.
        /// </summary>
        public override SingleResult<string> GetBookmark()
        {
            return GetResultConverter().ConvertToSingleResult<string>(this.bookmark);
        }
        
        public SingleResult<string> GetLabel()
        {
            return GetResultConverter().ConvertToSingleResult<string>(this.label);
        }
        
        public SingleResult<string> GetHelp()
        {
            return GetResultConverter().ConvertToSingleResult<string>(this.help);
        }
        
        public SingleResult<bool> GetValidity()
        {
            return GetResultConverter().ConvertToSingleResult<bool>(this.validity);
        }
        
        public SingleResult<Velledex.CCS.Common.Data.ChartTypeEnum> GetChartType()
        {
            // The type argument must match what GetChartType yields; the converter receives
            // nothing else to check it against.
            return GetResultConverter().ConvertToSingleResult<Velledex.CCS.Common.Data.ChartTypeEnum>(this.chartType);
        }
        
        public SingleResult<bool> GetVisibility()
        {
            return GetResultConverter().ConvertToSingleResult<bool>(this.visibility);
        }
    }
}
