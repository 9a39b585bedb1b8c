/*
 * Rule tied to TemplatesCurrentView that sends a value to the EddEngine exactly when its quality
 * carries the default flag.
 */
using System;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Configuration.Common.Interfaces.DefaultValueRule;

namespace Velledex.CCS.Configuration.Bootstrapper.DefaultValueRules
{
    public class TemplatesCurrentDefaultValueRule : IDefaultValueRule
    {
        public Type SupportedViewType { get; private set; }
        public TemplatesCurrentDefaultValueRule()
        {
            SupportedViewType = typeof(TemplatesCurrentView);
        }
        public bool ShouldSendToEddEngine(Value value)
        {
            // A null value throws before Quality is read.
            if (value == null) throw new ArgumentNullException(nameof(value));
            return value.Quality.IsDefault;
        }
    }
}
