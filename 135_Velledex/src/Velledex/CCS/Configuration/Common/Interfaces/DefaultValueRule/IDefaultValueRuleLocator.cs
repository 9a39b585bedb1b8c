using Velledex.CCS.Common.Data.View;

namespace Velledex.CCS.Configuration.Common.Interfaces.DefaultValueRule
{
    /// <summary>
    /// Represents a locator, which is able to get a IDefaultValueRule for a given view and stores all the rules..
    /// </summary>
    public interface IDefaultValueRuleLocator
    {
        /// <summary>
        /// Register a rule to the locator.
        /// </summary>
        /// <param name="rule">the rule</param>
        void RegisterRule(IDefaultValueRule rule);

        /// <summary>
        /// Gets the IDefaultValueRule for a given IView.
        /// </summary>
        /// <param name="view">The IView object.</param>
        /// <returns>A IDefaultValueRule which supports the given IView.</returns>
        IDefaultValueRule GetDefaultValueRule(IView view);
    }
}
