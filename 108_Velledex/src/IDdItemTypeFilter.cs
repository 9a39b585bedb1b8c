/*
 * Contract for a boolean test that pairs a runtime Type with a DdItem.
 */
using System;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;

public interface IDdItemTypeFilter
{
    bool IsMatchingDdItem(Type type, DdItem item);
}
