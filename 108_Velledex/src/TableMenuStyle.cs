/*
 * A menu style resolver named "Table" that ignores every argument and always resolves to the table
 * style, acting as its own resolver provider.
 */
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using System.Xml.Linq;

public class TableMenuStyle : IMenuStyleResolver, IMenuStyleNamed
{
   public ImsMenuStyle ResolveMenuStyle(XElement xElement, ImsMenuStyle value, Reference reference,
      NodeContext dependencyContext)
   {
      return ImsMenuStyle.Table;
   }

   public string GetName()
   {
      return "Table";
   }

   public IMenuStyleResolver GetResolverProvider()
   {
      return this;
   }
}
