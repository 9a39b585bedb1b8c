/*
 * Produces EditDisplay items named from their service reference, together with their reference
 * identifiers. CreateDdItem reads the SymbolName feature and passes the string form of its value
 * to the new EditDisplay. CreateDdItemReferenceIdentifier rejects null keys, combines them with
 * the inherited BuildCompoundKey, and returns an IdedNonValueItemReferenceIdentifier tagged
 * EditDisplay.
 */
using System;

using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Fdi.Core;

public class EditDisplayFactory : DdItemProvider
{
    /// <summary>
    /// Constructor for EditDisplayFactory.
    /// </summary>
    public EditDisplayFactory()
    {
        SetItemType(ItemTypeEnum.EditDisplay);
    }

    public override DdItem CreateDdItem(EddServiceReference eddServiceReference)
    {
        // A null eddServiceReference, a null feature or a null Value makes this line throw
        // NullReferenceException, not ArgumentNullException.
        return new EditDisplay(eddServiceReference.LookUpFeature(FeatureType.SymbolName).Value.ToString());
    }

    public override DdItemReferenceIdentifier CreateDdItemReferenceIdentifier(CompoundKey childAttributeAccessKey, ReferenceIdentifier parentReferenceIdentifier)
    {
        // Both arguments are validated before any key is built; if both are null, the exception
        // names childAttributeAccessKey.
        if (childAttributeAccessKey == null)
        {
            throw new ArgumentNullException("childAttributeAccessKey");
        }

        if (parentReferenceIdentifier == null)
        {
            throw new ArgumentNullException("parentReferenceIdentifier");
        }
        CompoundKey groupKey = BuildCompoundKey(childAttributeAccessKey, parentReferenceIdentifier);
        return new IdedNonValueItemReferenceIdentifier(ItemTypeEnum.EditDisplay, groupKey);
    }
}
