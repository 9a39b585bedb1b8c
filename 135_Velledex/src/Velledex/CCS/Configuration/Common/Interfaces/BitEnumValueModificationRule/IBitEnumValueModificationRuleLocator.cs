using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.Interfaces.BitEnumValueModificationRule
{
    /// <summary>
    /// Represents a locator, which is able to get a IBitEnumValueModificationRule for a given view and stores all the rules.
    /// </summary>
    public interface IBitEnumValueModificationRuleLocator
    {
        /// <summary>
        /// Register a bit enum modification rule into the locator
        /// </summary>
        /// <param name="rule">The rule to register</param>
        void RegisterRule(IBitEnumValueModificationRule rule);

        /// <summary>
        /// Gets the IBitEnumValueModificationRule for a given IView.
        /// </summary>
        /// <param name="view">The IView object.</param>
        /// <returns>A IBitEnumValueModificationRule which supports the given IView.</returns>
        IBitEnumValueModificationRule GetBitEnumValueModificationRule(IView view);
    }
}
