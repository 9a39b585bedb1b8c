/*
 * Builds MemberReference objects for members of records and arrays, registered for the MemberV4
 * container type. Build picks a provider from the member's resolved item type. It asks the
 * record-member resolver whether the parent identifier denotes record members, and that answer
 * chooses both the feature and the key type used for the access key. It then collects the symbol
 * name, help and label into the reference. Help and label carry a flag telling whether the feature
 * was defined at all.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Configuration.Constants;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Items;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Fdi.Core;

public class MemberReferenceBuilder : ReferenceBuilderBase
{
    private readonly IEddWrapperItemTypeResolver _eddWrapperItemTypeResolver;
    private readonly IVariableItemTypeResolver _recordMemberParentResolver;

    public MemberReferenceBuilder(IDdItemProviderLocator ddItemProviderLocator, IEddWrapperItemTypeResolver eddWrapperItemTypeResolver, IVariableItemTypeResolver recordMemberParentResolver) : base(ddItemProviderLocator)
    {
        // The container type is registered before the resolver argument is checked, so a null
        // wrapper resolver still throws after this call.
        SetContainerItemTypes(new List<ItemTypeEnum>()
        {
            ItemTypeEnum.MemberV4
        });

        if (eddWrapperItemTypeResolver == null)
        {
            throw new ArgumentNullException(nameof(eddWrapperItemTypeResolver));
        }

        _eddWrapperItemTypeResolver = eddWrapperItemTypeResolver;
        _recordMemberParentResolver = recordMemberParentResolver;
    }

    public override Reference Build(EddServiceReference eddServiceReference, ReferenceIdentifier parentReferenceIdentifier)
    {
        if (eddServiceReference == null)
        {
            throw new ArgumentNullException(nameof(eddServiceReference));
        }

        if (parentReferenceIdentifier == null)
        {
            throw new ArgumentNullException(nameof(parentReferenceIdentifier));
        }

        IDdItemProvider ddItemProvider = ddItemProviderLocator.GetDdItemProvider(eddServiceReference.EddServiceReferenceIdentifier.ResolvedItemType);
        DdItem ddItem = ddItemProvider.CreateDdItem(eddServiceReference);

        DdItemReferenceIdentifier ddItemReferenceIdentifier;
        
        // The parent is cast to DdItemReferenceIdentifier, so any other ReferenceIdentifier type
        // throws InvalidCastException here.
        if (_recordMemberParentResolver.IsRecordMembers((DdItemReferenceIdentifier)parentReferenceIdentifier))
        {
            // Record members are keyed by ItemTypeEnum.Variable and their Index feature; a null
            // index becomes 0.
            uint memberRecordId = Convert.ToUInt32(eddServiceReference.LookUpFeature(FeatureType.Index).Value);
            CompoundKey memberAccessKey = BuildCompoundKey(eddServiceReference, ItemTypeEnum.Variable, memberRecordId);
            ddItemReferenceIdentifier = ddItemProvider.CreateDdItemReferenceIdentifier(memberAccessKey, parentReferenceIdentifier);
        }
        else
        {

            // this handles when the reference identifier is an array (i.e. array - array member)
            uint memberArrayId = Convert.ToUInt32(eddServiceReference.LookUpFeature(FeatureType.MemberId).Value);

            CompoundKey memberAccessKey = BuildCompoundKey(eddServiceReference, ItemTypeEnum.Array, memberArrayId);
            ddItemReferenceIdentifier =  ddItemProvider.CreateDdItemReferenceIdentifier(memberAccessKey, parentReferenceIdentifier);
        }            

        // The member's name is the text of its SymbolName feature.
        string itemName = eddServiceReference.LookUpFeature(FeatureType.SymbolName).Value.ToString();

        ReferenceAttribute<string> itemHelp;
        ReferenceAttribute<string> itemLabel;

        var helpFeature = eddServiceReference.LookUpFeature(FeatureType.Help);
        // Stays null unless the Help feature is defined and has a value.
        string helpText = null;
        if (helpFeature.IsDefined && helpFeature.Value != null)
        {
            helpText = helpFeature.Value.ToString();
        }

        // Passing IsDefined separately keeps a defined feature with a null value, giving (null,
        // true), apart from an undefined one, giving (null, false).
        itemHelp = new ReferenceAttribute<string>(helpText, helpFeature.IsDefined);

        // The label is taken from the Description feature and handled in the same way as help.
        var labelFeature = eddServiceReference.LookUpFeature(FeatureType.Description);
        string labelText = null;
        if (labelFeature.IsDefined && labelFeature.Value != null)
        {
            labelText = labelFeature.Value.ToString();
        }

        itemLabel = new ReferenceAttribute<string>(labelText, labelFeature.IsDefined);

        return new MemberReference(
            ddItemReferenceIdentifier, 
            ddItem,
            itemName,
            itemHelp,
            itemLabel);
    }
}
