/*
 * Defines a fixed bit-enum value modification rule for HistoryView that reports the input value
 * should not be modified; both values are set in the constructor and never change.
 */
using System;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Fdi.Core;

public class HistoryBitEnumRule : IBitEnumValueModificationRule
{
    private readonly Type m_supportedType;
    private readonly bool m_shouldTryModifyingInputValue;
    public Type SupportedViewType => m_supportedType;

    public HistoryBitEnumRule()
    {
        m_supportedType = typeof(HistoryView);
        m_shouldTryModifyingInputValue = false;
    }

    public bool ShouldTryModifyingInputValue => m_shouldTryModifyingInputValue;
}
