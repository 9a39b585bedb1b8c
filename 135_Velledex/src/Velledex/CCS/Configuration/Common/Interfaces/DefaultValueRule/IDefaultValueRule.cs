using System;
using Velledex.CCS.Common.Data.ValueData;

namespace Velledex.CCS.Configuration.Common.Interfaces.DefaultValueRule
{
    /// <summary>
    /// Represent a default value rule
    /// </summary>
    public interface IDefaultValueRule
    {
        /// <summary>
        /// Gets the supported ViewType for this rule.
        /// </summary>
        Type SupportedViewType { get; }

        /// <summary>
        /// Decides if the given default value will be send to edd engine to process
        /// </summary>
        /// <param params="value">The value to be checked for sending to edd engine.</param>
        /// <returns>true if this value should be send to edd engine, false otherwise.</returns>
        bool ShouldSendToEddEngine(Value value);
    }
}
