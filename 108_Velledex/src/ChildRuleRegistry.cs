/*
 * Collects the allowed child item types for each parent type from every rule provider, once in the
 * constructor, then answers whether a child item may sit under a parent type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;

public class ChildRuleRegistry : IDdItemTypeFilter
{
    private readonly IDictionary<Type, IEnumerable<Type>> childDdItemsLookup =
        new Dictionary<Type, IEnumerable<Type>>();

    public ChildRuleRegistry(IEnumerable<ITypeCollectionProvider> ddItemSelectors)
    {
        foreach (var ddItemSelector in ddItemSelectors)
        {
            // Dictionary.Add throws if two providers name the same parent type, so each parent
            // type can have only one rule.
            childDdItemsLookup.Add(ddItemSelector.GetItemType(), ddItemSelector.GetItemTypes());
        }
    }

    public bool IsMatchingDdItem(Type childGenerator, DdItem child)
    {
        // An unregistered parent type throws a StatusException instead of returning false.
        if (!childDdItemsLookup.ContainsKey(childGenerator))
        {
            throw new Velledex.CCS.Common.Status.StatusException(
                new Velledex.CCS.Common.Status.Status(Velledex.CCS.Common.Status.StatusCodes.InformationModelStatus.ItemNotFound,
                    default(Velledex.CCS.Common.Status.StatusType), false),
                $"Child DdItem not found for generator of type  {childGenerator}");
        }

        // Compares exact runtime types, so a subclass of an allowed type is rejected.
        return childDdItemsLookup[childGenerator].Any(a => a == child.GetType());
    }
}
