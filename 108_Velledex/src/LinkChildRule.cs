/*
 * Lets a Link item hold Menu, EditDisplay, Action and Plugin children, where the alias makes
 * Action the DDItem type rather than System.Action.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Action = Velledex.CCS.Configuration.Interfaces.Items.DDItem.Action;

public class LinkChildRule : ITypeCollectionProvider
{
    public Type GetItemType() => typeof(Link);

    public IEnumerable<Type> GetItemTypes() => new List<Type>()
    {
        typeof(Menu),
        typeof(EditDisplay),
        typeof(Action),
        typeof(Plugin),
    };
}
