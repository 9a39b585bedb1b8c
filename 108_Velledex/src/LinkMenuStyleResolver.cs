using System.Xml.Linq;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;

/// <summary>
/// Resolves the menu style for a Link element. A TableOverride child takes precedence over the
/// incoming style.
/// </summary>
public class LinkMenuStyleResolver : IMenuStyleResolver, IMenuStyleNamed
{
    public ImsMenuStyle MenuStyle { get; private set; }

    public string GetName()
    {
        return "Link";
    }

    public IMenuStyleResolver GetResolverProvider()
    {
        return this;
    }

    public LinkMenuStyleResolver()
    {
        MenuStyle = ImsMenuStyle.Window;
    }

    public ImsMenuStyle ResolveMenuStyle(XElement element, ImsMenuStyle menuStyle, Reference item, NodeContext context)
    {
        if (element.Element("TableOverride") != null)
        {
            return ImsMenuStyle.Table;
        }
        // A Window incoming style passes through unchanged; any other style becomes this
        // resolver's MenuStyle, which is Window as built.
        if (menuStyle == ImsMenuStyle.Window)
        {
            return menuStyle;
        }
        return MenuStyle;
    }
}
