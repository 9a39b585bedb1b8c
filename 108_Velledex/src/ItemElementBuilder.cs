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


    public XElement WriteReference(XElement element, Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference reference, bool hasReference, XElement target)
    {
        XElement xEle = null;
        XElement xEle1 = null;
        XElement xEle2 = null;
        bool bQual = false;
        bool bQual1 = false;

        Status btus = new Status(StatusCodes.CommonStatus.Good, StatusType.Information, false);

        Velledex.CCS.Configuration.Interfaces.Items.Reference.ItemReference item = reference as Velledex.CCS.Configuration.Interfaces.Items.Reference.ItemReference;

        // The IsCollection marker is added by MenuDefinitionWriter.WriteChildItems, so a
        // collection element always shows its value and gets no status.
        XElement ple2 = element.Element("IsCollection");

        xEle = new XElement("DisplayValue");

        if (ple2 != null)
        {

            xEle.Value = Constants.UidXml.BoolTrue;

        }

        else
        {

            statusFactory.AddStatus(xEle, "AttributeStatus", btus);

        }

        xEle1 = new XElement("DisplayLabel");

        statusFactory.AddStatus(xEle1, "AttributeStatus", btus);

        xEle2 = new XElement("DisplayUnits");

        statusFactory.AddStatus(xEle2, "AttributeStatus", btus);

        // For a plain Reference there are no qualifiers, so the three display elements are added
        // with their defaults: value, label and units carry only a status.
        if (item == null)
        {

            target.Add(xEle1, xEle, xEle2);

            return target;

        }

        // Each qualifier only changes its own element; with no flags set the defaults stay as
        // built above.
        bool noLabel = item.Qualifier.HasFlag(Velledex.CCS.Configuration.Interfaces.Items.Reference.ItemQualifierEnum.NoLabelItem);

        bQual = item.Qualifier.HasFlag(Velledex.CCS.Configuration.Interfaces.Items.Reference.ItemQualifierEnum.DisplayValueItem);

        bQual1 = item.Qualifier.HasFlag(Velledex.CCS.Configuration.Interfaces.Items.Reference.ItemQualifierEnum.NoUnitItem);

        if (noLabel)
        {

            xEle1.Value = Constants.UidXml.BoolFalse;

        }


        if (bQual)
        {

            xEle.Value = Constants.UidXml.BoolTrue;

        }


        if (bQual1)
        {

            xEle2.Value = Constants.UidXml.BoolFalse;

        }


        // Order is label, value, units; readers that expect this sequence depend on it.
        target.Add(xEle1, xEle, xEle2);

        return target;

    }

    public bool HasReference(XElement element, Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference reference)
    {
        bool bQual1 = false;

        var reqRefEx = reference as Velledex.CCS.Configuration.Interfaces.Items.Reference.ItemReference;

        // The review flag is inherited: it is true if the reference asks for review or if this
        // element or any ancestor has a Review child equal to true, compared without case.
        bool reviewQual = reqRefEx == null ? false : reqRefEx.Qualifier.HasFlag(Velledex.CCS.Configuration.Interfaces.Items.Reference.ItemQualifierEnum.ReviewItem);

        bQual1 = reviewQual || element.AncestorsAndSelf().Elements("Review").Any(dly => dly.Value.ToUpper() == Constants.UidXml.BoolTrue.ToUpper());

        return bQual1;
    }

    public bool TryGetReference(XElement element, Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference reference, ref XElement target)
    {
        bool bReview = HasReference(element, reference);

        // The Review element is always added, holding false when no review applies, so readers
        // never see it missing.
        XElement xReview = new XElement("Review") { Value = bReview ? Constants.UidXml.BoolTrue : Constants.UidXml.BoolFalse };

        target.Add(xReview);

        return bReview;
    }

    public XElement ReplaceReference(XElement element, Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference reference, XElement target)
    {
        // Inline defaults to false and becomes true only for an ItemReference with the INLINE
        // flag.
        XElement xEle2 = new XElement("Inline") { Value = Constants.UidXml.BoolFalse };

        Velledex.CCS.Configuration.Interfaces.Items.Reference.ItemReference item = reference as Velledex.CCS.Configuration.Interfaces.Items.Reference.ItemReference;

        if (item != null)
        {

            if (item.Qualifier.HasFlag(Velledex.CCS.Configuration.Interfaces.Items.Reference.ItemQualifierEnum.InlineItem))
            {
                xEle2.Value = Constants.UidXml.BoolTrue;
            }
        }

        target.Add(xEle2);

        return xEle2;
    }

}
