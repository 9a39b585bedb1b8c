/*
 * A menu style resolver named "UidLayoutInformation" that keeps the incoming style unless it is
 * undefined, in which case it substitutes a stored default set to table at construction.
 */
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using System.Xml.Linq;

public class UidMenuStyle : IMenuStyleResolver, IMenuStyleNamed
{
    private ImsMenuStyle menuStyle;

    public UidMenuStyle()
    {
        SetMenuStyle(ImsMenuStyle.Table);
    }

    protected ImsMenuStyle GetMenuStyle()
    {
        return menuStyle;
    }

    private void SetMenuStyle(ImsMenuStyle value)
    {
        menuStyle = value;
    }

    public ImsMenuStyle ResolveMenuStyle(XElement xElement, ImsMenuStyle value, Reference reference,
                                         NodeContext dependencyContext)
    {
       // Only NotDefined is replaced; any explicit style passes through unchanged, so the stored
       // default serves purely as a fallback.
       if (value == ImsMenuStyle.NotDefined)
       {
          value = GetMenuStyle();
       }

       return value;
    }

    public string GetName()
    {
        return "UidLayoutInformation";
    }

    public IMenuStyleResolver GetResolverProvider()
    {
        return this;
    }
}
