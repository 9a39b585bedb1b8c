/*
 * Acts as a rule locator that keeps none of the rules given to RegisterRule and returns a new
 * DeviceOfflineFallbackBitEnumRule for any view, on every call.
 */
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Configuration.Common.Interfaces.BitEnumValueModificationRule;
using Velledex.CCS.Fdi.Core;

public class BitEnumRuleCollection : IBitEnumValueModificationRuleLocator
{
    public void RegisterRule(IBitEnumValueModificationRule rule)
    {
    }

    public IBitEnumValueModificationRule GetBitEnumValueModificationRule(IView view)
    {
        return new DeviceOfflineFallbackBitEnumRule();
    }
}
