/*
 * Defines a fixed bit-enum value modification rule for DeviceOnlineView that reports the input
 * value should be tried for modification; both values are set in the constructor and never change.
 */
using System;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Fdi.Core;

public class DeviceOnlineBitEnumRule : IBitEnumValueModificationRule
{
    private readonly Type m_supportedType;
    private readonly bool m_shouldTryModifyingInputValue;
    public Type SupportedViewType => m_supportedType;

    public DeviceOnlineBitEnumRule()
    {
        m_supportedType = typeof(DeviceOnlineView);
        m_shouldTryModifyingInputValue = true;
    }

    public bool ShouldTryModifyingInputValue => m_shouldTryModifyingInputValue;
}
