/*
 * Creates row-break items and their identifiers. Neither method reads its arguments, so every row
 * break is built and identified by its type alone.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Fdi.Core;



public class RowBreakItemFactory : DdItemProvider
{
    public RowBreakItemFactory()
    {
        this.SetItemType(ItemTypeEnum.RowBreak);
    }

    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        return (DdItem)new RowBreak();
    }

    public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(
      CompoundKey childAttributeAccessKey,
      ReferenceIdentifier parentReferenceIdentifier)
    {
        // Neither argument is checked or used, so nulls are accepted, and the identifier holds
        // only the RowBreak type with no compound key.
        return (DdItemReferenceIdentifier)new ItemKeywordReferenceIdentifier(ItemTypeEnum.RowBreak);
    }
}
