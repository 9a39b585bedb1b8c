/*
 * Chooses the menu style for a menu node by checking a requested style against a fixed list of
 * Dialog, Page, Group and Window, then adjusting it by where the node sits in the XML and, for
 * Window, by what the referenced child holds. The same instance is both the named entry and the
 * resolver it hands out, under the key "Page".
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

public class PageItemGenerator : IMenuStyleResolver, IMenuStyleNamed
{
    public List<ImsMenuStyle> MenuStyles { get; private set; }

    public ImsMenuStyle CurrentMenuStyle { get; private set; }

    public PageItemGenerator()
    {
        // Only these four styles pass through; any other requested style is replaced by
        // CurrentMenuStyle.
        MenuStyles = new List<ImsMenuStyle>()
        {
            ImsMenuStyle.Dialog,
            ImsMenuStyle.Page,
            ImsMenuStyle.Group,
            ImsMenuStyle.Window,
        };
        // Fallback for unsupported styles; only the constructor assigns it, so it stays Group.
        CurrentMenuStyle = ImsMenuStyle.Group;
    }

    public ImsMenuStyle ResolveMenuStyle(XElement node, ImsMenuStyle fdiStyle, Reference child, NodeContext context)
    {
        // Styles outside the four supported ones skip the rules below and fall back to Group.
        if (!MenuStyles.Contains(fdiStyle))
        {
            fdiStyle = CurrentMenuStyle;
        }
        else
        {
            switch (fdiStyle)
            {
                case ImsMenuStyle.Dialog:
                    // A Dialog nested inside a Dialog element becomes a Page; AncestorsAndSelf
                    // includes the node itself, so a node that is itself named Dialog also
                    // matches.
                    var ancestors = node.AncestorsAndSelf().ToList();
                    if (ancestors.Exists(ancestor => ancestor.Name == "Dialog"))
                    {
                        fdiStyle = ImsMenuStyle.Page;
                    }
                    break;
                case ImsMenuStyle.Window:
                    bool hasNonMenuMember = false;
                    // Under HART the child is never inspected, so a Window stays a Window; for
                    // other protocols a Window holding any non-Menu item becomes a Page.
                    if (!(context.Protocol is HartProtocol))
                    {
                        hasNonMenuMember = containsNonMenuMember(child, context);
                    }
                    if (hasNonMenuMember)
                    {
                        fdiStyle = ImsMenuStyle.Page;
                    }
                    break;
            }
        }

        if (!MenuStyles.Contains(fdiStyle))
        {
            fdiStyle = CurrentMenuStyle;
        }

        return fdiStyle;
    }

    bool containsNonMenuMember(Reference child, NodeContext context)
    {
        // If the child's Items cannot be read, the child counts as menu-only and Window is kept.
        if (!ConfigurationSynchronousWrapper.TryGetChildren((IConfigurationNode)context.UidNode, context.CallContext, child, AttributeKeyword.Items, out IEnumerable<Reference> uds).IsSuccessful)
        {
            return false;
        }

        // Returns true at the first item whose DdItem is not a Menu, including a null DdItem; an
        // empty list yields false.
        foreach (var ud in uds)
        {
            if (!(ud.DdItem is Velledex.CCS.Configuration.Interfaces.Items.DDItem.Menu))
            {
                return true;
            }
        }
        return false;
    }

    public string GetName()
    {
        // Key under which this resolver is looked up by DD item type.
        return "Page";
    }

    public IMenuStyleResolver GetResolverProvider()
    {
        // The resolver is this same instance, so MenuStyles and CurrentMenuStyle are shared by
        // every caller.
        return this;
    }
}
