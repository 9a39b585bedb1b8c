/*
 * Maps each view type to one default value rule. Rules are keyed by SupportedViewType and looked
 * up by the view's exact runtime type. Registration and lookup lock the same dictionary, so they
 * can interleave across threads.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Configuration.Common.Interfaces.DefaultValueRule;

public class DefaultValueRuleRegistry
	: IDefaultValueRuleLocator
{
	private Dictionary<Type, IDefaultValueRule> dictionaryTypeToDefaultValueRule;

	private Dictionary<Type, IDefaultValueRule> DictionaryTypeToDefaultValueRule
	{
		get
		{
			return dictionaryTypeToDefaultValueRule;
		}
		set
		{
			dictionaryTypeToDefaultValueRule = value;
		}
	}

	public DefaultValueRuleRegistry()
	{
		DictionaryTypeToDefaultValueRule = new Dictionary<Type, IDefaultValueRule>();
	}

	public void RegisterRule(IDefaultValueRule rule)
	{
		if (rule == null)
		{
			throw new ArgumentNullException("rule");
		}
		lock (DictionaryTypeToDefaultValueRule)
		{
			// A second rule for the same type throws instead of replacing the first.
			if (DictionaryTypeToDefaultValueRule.ContainsKey(rule.SupportedViewType))
			{
				throw new StatusException(new ConfigurationStatus($"rule has already been added for type [{rule.SupportedViewType}]"));
			}
			DictionaryTypeToDefaultValueRule.Add(rule.SupportedViewType, rule);
		}
	}

	public IDefaultValueRule GetDefaultValueRule(IView view)
	{
		if (view == null)
		{
			throw new ArgumentNullException("view");
		}
		lock (DictionaryTypeToDefaultValueRule)
		{
			// The exact runtime type is the key, so a view of a derived type misses a rule
			// registered for its base type.
			if (!DictionaryTypeToDefaultValueRule.TryGetValue(view.GetType(), out var value))
			{
				throw new KeyNotFoundException($"View {view} not found");
			}
			return value;
		}
	}
}
