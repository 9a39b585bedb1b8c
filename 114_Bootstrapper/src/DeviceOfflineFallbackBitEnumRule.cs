/*
 * Defines a fixed bit-enum rule with the same settings as DeviceOfflineBitEnumRule, applying to
 * DeviceOfflineView and trying input modification; BitEnumRuleCollection hands out this rule for
 * every view.
 */
using System;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Fdi.Core;

public class DeviceOfflineFallbackBitEnumRule : IBitEnumValueModificationRule
{
    private readonly Type m_supportedType;
    private readonly bool m_shouldTryModifyingInputValue;
    public Type SupportedViewType => m_supportedType;

    public DeviceOfflineFallbackBitEnumRule()
    {
        m_supportedType = typeof(DeviceOfflineView);
        m_shouldTryModifyingInputValue = true;
    }

    public bool ShouldTryModifyingInputValue => m_shouldTryModifyingInputValue;
}
