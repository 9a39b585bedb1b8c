/*
 * Builds the small flag elements that say how a referenced item is shown: DisplayLabel,
 * DisplayValue, DisplayUnits, Review and Inline. Each one is appended to a target element that the
 * caller supplies. The values come from the ItemQualifierEnum bits of an ItemReference, and any
 * other Reference type gets the defaults. Review is also true when any Review element on the
 * source element or its ancestors holds BoolTrue. The three public writers do not depend on each
 * other and share only the status factory, which stamps a Good AttributeStatus onto the display
 * elements.
 */
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;
using System;
using System.Linq;
using System.Xml.Linq;

public class ItemElementBuilder : IXmlReferenceWriter
{
    private readonly IStatusXmlFactory statusFactory;

    public ItemElementBuilder(IStatusXmlFactory statusFactory)
    {
        this.statusFactory = statusFactory;
    }


    /// <summary>
    /// Each display element starts with a Good AttributeStatus and no text, and qualifier flags
    /// then set its value. For example, qualifier NoLabelItem|DisplayValueItem gives
    /// DisplayLabel=BoolFalse and DisplayValue=BoolTrue, while DisplayUnits keeps only its status.
    /// </summary>
    public XElement WriteReference(XElement element, Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference reference, bool hasReference, XElement target)
    {
        XElement valueElement = null;
        XElement labelElement = null;
        XElement unitsElement = null;
        bool displayValue = false;
        bool noUnit = false;

        Status goodStatus = new Status(StatusCodes.CommonStatus.Good, StatusType.Information, false);

        Velledex.CCS.Configuration.Interfaces.Items.Reference.ItemReference item = reference as Velledex.CCS.Configuration.Interfaces.Items.Reference.ItemReference;

        XElement isCollectionElement = element.Element("IsCollection");

        valueElement = new XElement("DisplayValue");

        // When the source already has an IsCollection child, DisplayValue gets BoolTrue as its
        // value instead of an AttributeStatus.
        if (isCollectionElement != null)
        {

            valueElement.Value = Constants.UidXml.BoolTrue;

        }

        else
        {

            statusFactory.AddStatus(valueElement, "AttributeStatus", goodStatus);

        }

        labelElement = new XElement("DisplayLabel");

        statusFactory.AddStatus(labelElement, "AttributeStatus", goodStatus);

        unitsElement = new XElement("DisplayUnits");

        statusFactory.AddStatus(unitsElement, "AttributeStatus", goodStatus);

        // A reference that is not an ItemReference stops here with the default elements, written
        // in the same Label, Value, Units order as the item path.
        if (item == null)
        {

            target.Add(labelElement, valueElement, unitsElement);

            return target;

        }

        // Flags only push values one way: NoLabel and NoUnit set BoolFalse, DisplayValue sets
        // BoolTrue, and unset flags leave the defaults alone.
        bool noLabel = item.Qualifier.HasFlag(Velledex.CCS.Configuration.Interfaces.Items.Reference.ItemQualifierEnum.NoLabelItem);

        displayValue = item.Qualifier.HasFlag(Velledex.CCS.Configuration.Interfaces.Items.Reference.ItemQualifierEnum.DisplayValueItem);

        noUnit = item.Qualifier.HasFlag(Velledex.CCS.Configuration.Interfaces.Items.Reference.ItemQualifierEnum.NoUnitItem);

        if (noLabel)
        {

            labelElement.Value = Constants.UidXml.BoolFalse;

        }


        if (displayValue)
        {

            valueElement.Value = Constants.UidXml.BoolTrue;

        }


        if (noUnit)
        {

            unitsElement.Value = Constants.UidXml.BoolFalse;

        }


        target.Add(labelElement, valueElement, unitsElement);

        return target;

    }

    public bool HasReference(XElement element, Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference reference)
    {
        bool hasReview = false;

        var itemReference = reference as Velledex.CCS.Configuration.Interfaces.Items.Reference.ItemReference;

        bool reviewQual = itemReference == null ? false : itemReference.Qualifier.HasFlag(Velledex.CCS.Configuration.Interfaces.Items.Reference.ItemQualifierEnum.ReviewItem);

        // Both sides are upper-cased, so a Review value equal to BoolTrue in any letter case
        // counts. One matching Review element on the element itself or on any ancestor is enough.
        hasReview = reviewQual || element.AncestorsAndSelf().Elements("Review").Any(dly => dly.Value.ToUpper() == Constants.UidXml.BoolTrue.ToUpper());

        return hasReview;
    }

    public bool TryGetReference(XElement element, Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference reference, ref XElement target)
    {
        // The Review element is appended whether the result is true or false, so target gains
        // exactly one Review child per call.
        bool bReview = HasReference(element, reference);

        XElement xReview = new XElement("Review") { Value = bReview ? Constants.UidXml.BoolTrue : Constants.UidXml.BoolFalse };

        target.Add(xReview);

        return bReview;
    }

    public XElement ReplaceReference(XElement element, Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference reference, XElement target)
    {
        // Inline defaults to BoolFalse and becomes BoolTrue only for an ItemReference carrying
        // InlineItem. The element is both appended to target and returned.
        XElement inlineElement = new XElement("Inline") { Value = Constants.UidXml.BoolFalse };

        Velledex.CCS.Configuration.Interfaces.Items.Reference.ItemReference item = reference as Velledex.CCS.Configuration.Interfaces.Items.Reference.ItemReference;

        if (item != null)
        {

            if (item.Qualifier.HasFlag(Velledex.CCS.Configuration.Interfaces.Items.Reference.ItemQualifierEnum.InlineItem))
            {
                inlineElement.Value = Constants.UidXml.BoolTrue;
            }
        }

        target.Add(inlineElement);

        return inlineElement;
    }

}
