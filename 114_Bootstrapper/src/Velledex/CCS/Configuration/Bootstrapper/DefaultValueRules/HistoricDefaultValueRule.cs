/*
 * Rule tied to HistoryView that sends a value to the EddEngine exactly when its quality is flagged
 * as default. The view type is held in a readonly field behind an expression-bodied property.
 */
using System;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Configuration.Common.Interfaces.DefaultValueRule;

namespace Velledex.CCS.Configuration.Bootstrapper.DefaultValueRules
{
    public class HistoricDefaultValueRule : IDefaultValueRule
    {
        private readonly Type supportedViewType;
        
        public Type SupportedViewType => supportedViewType;

        public HistoricDefaultValueRule()
        {
            supportedViewType = typeof(HistoryView);
        }

        public bool ShouldSendToEddEngine(Value value)
        {
            // Null input throws before Quality is read.
            if (value == null) throw new ArgumentNullException(nameof(value));
            return value.Quality.IsDefault;
        }
    }
}
