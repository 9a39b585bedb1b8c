/*
 * Keeps a registry from view types to BitEnum value modification rules, one rule per type.
 * RegisterRule keys each rule by its SupportedViewType, and GetBitEnumValueModificationRule finds
 * a rule by the view's runtime type. Both methods lock the same dictionary instance, since Rules
 * returns _rules, so registrations and lookups from different threads never touch the dictionary
 * at the same time.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.BitEnumValueModificationRule;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Implements a service to find the rule for a variable view for getting the BitEnum value to commit.
/// </summary>
public class BitEnumValueModificationRuleLocator : IBitEnumValueModificationRuleLocator
{
    private readonly Dictionary<Type, IBitEnumValueModificationRule> _rules = new Dictionary<Type, IBitEnumValueModificationRule>();

    private Dictionary<Type, IBitEnumValueModificationRule> Rules => _rules;

    /// <inheritdoc />
    public void RegisterRule(IBitEnumValueModificationRule rule)
    {
        if (rule == null)
        {
            throw new ArgumentNullException(nameof(rule));
        }

        lock (_rules)
        {
            // A second rule for a view type that is already registered is rejected rather than
            // replacing the first one.
            if (Rules.ContainsKey(rule.SupportedViewType))
            {
                throw new StatusException(new ConfigurationStatus(string.Format("duplicate rule found [{0}]", rule.SupportedViewType)));
            }

            Rules.Add(rule.SupportedViewType, rule);
        }
    }

    /// <inheritdoc />
    public IBitEnumValueModificationRule GetBitEnumValueModificationRule(IView view)
    {
        if (view == null)
        {
            throw new ArgumentNullException(nameof(view));
        }

        lock (Rules)
        {
            // The lookup matches the exact runtime type, so a view whose type derives from a
            // registered type gets no rule and throws.
            if (!Rules.TryGetValue(view.GetType(), out var result))
            {
                throw new KeyNotFoundException(string.Format("View {0} not found", view));
            }

            return result;
        }
    }
}
