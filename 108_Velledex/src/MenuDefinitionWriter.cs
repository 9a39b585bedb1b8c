/*
 * Writes the XML element for a menu-like configuration item (Menu, Page, Dialog, Window, Group or
 * Table), taking the element name from a resolved menu style. WriteElement and UpdateUiElement
 * resolve the style from the source element's name and add a Review flag through the injected
 * reference writer, then a Validity attribute. They then write either review and node data or the
 * child items, and finish with a UID bookmark keyed by the type of the style's writer.
 * UpdateElementReference builds the same shape from an existing UID source node instead of a
 * source element. The lookup tables filled in the constructor are the only state and are only read
 * after construction.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Fdi.Uid;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;


public class MenuDefinitionWriter : ReferenceWriterBase, IElementWriter, IUiElementUpdater, IElementRefUpdater
{
    /// <summary>
    /// These are the attributes written for menu items: Label, Help and Visibility. Validity is
    /// requested separately, before them.
    /// </summary>
    private readonly IDictionary<AttributeNameEnum, string> attributeNames = new Dictionary<AttributeNameEnum, string>();
    /// <summary>
    /// menuStyleNames and menuStyleUidTypes cover the same six styles. NotDefined and any other
    /// style have no entry, so indexing with them throws KeyNotFoundException.
    /// </summary>
    private readonly IDictionary<ImsMenuStyle, string> menuStyleNames = new Dictionary<ImsMenuStyle, string>();

    private readonly IDictionary<ImsMenuStyle, UidType> menuStyleUidTypes = new Dictionary<ImsMenuStyle, UidType>();
    private readonly IDictionary<Type, string> generatorNames = new Dictionary<Type, string>();


    private readonly ISubUidRules subUidRules;
    private readonly IXmlReferenceWriter referenceWriter;
    private readonly IMenuStyleResolverFactory menuStyleResolverFactory;
    private readonly IMenuStyleWriterFactory menuStyleWriterFactory;
    private readonly IUidAttributeWriter uidAttributeWriter;


    public MenuDefinitionWriter(
        IDdElementWriterFactory elementWriterFactory,
        ISubUidRules subUidRules,
        IReferenceStore uidContext,
        IXmlReferenceWriter referenceWriter,
        IProviderLookup providerLookup,
        IStatusXmlFactory statusFactory,
        IValidityRule validityRule,
        ILogger logger,
        IMenuStyleResolverFactory menuStyleResolverFactory,
        IDdItemTypeFilter itemTypeFilter,
        IMenuStyleWriterFactory menuStyleWriterFactory,
        IReferenceValidator referenceValidator,
        IUidAttributeWriter uidAttributeWriter
        )
        : base(elementWriterFactory, statusFactory, uidContext, providerLookup, validityRule, itemTypeFilter, referenceValidator, logger)
    {


        this.subUidRules = subUidRules;
        this.referenceWriter = referenceWriter;
        this.menuStyleResolverFactory = menuStyleResolverFactory;
        this.menuStyleWriterFactory = menuStyleWriterFactory;
        this.uidAttributeWriter = uidAttributeWriter;

        menuStyleNames.Add(ImsMenuStyle.Dialog, "Dialog");

        menuStyleNames.Add(ImsMenuStyle.Group, "Group");

        menuStyleNames.Add(ImsMenuStyle.Menu, "Menu");

        menuStyleNames.Add(ImsMenuStyle.Page, "Page");

        menuStyleNames.Add(ImsMenuStyle.Table, "Table");

        menuStyleNames.Add(ImsMenuStyle.Window, "Window");

        menuStyleUidTypes.Add(ImsMenuStyle.Dialog, UidType.Dialog);
        menuStyleUidTypes.Add(ImsMenuStyle.Group, UidType.Group);
        menuStyleUidTypes.Add(ImsMenuStyle.Menu, UidType.Menu);
        menuStyleUidTypes.Add(ImsMenuStyle.Page, UidType.Page);
        menuStyleUidTypes.Add(ImsMenuStyle.Table, UidType.Table);
        menuStyleUidTypes.Add(ImsMenuStyle.Window, UidType.Window);

        // Keys are generator types returned by IUidSourceNode.GeneratorType; a type not listed here makes
        // UpdateElementReference throw.
        generatorNames.Add(typeof(DialogUidGenerator), "Dialog");
        generatorNames.Add(typeof(GroupUidGenerator), "Group");
        generatorNames.Add(typeof(MenuUidGenerator), "Menu");
        generatorNames.Add(typeof(PageUidGenerator), "Page");
        generatorNames.Add(typeof(TableUidGenerator), "Table");
        generatorNames.Add(typeof(WindowUidGenerator), "Window");

        attributeNames.Add(AttributeNameEnum.Label, "Label");
        attributeNames.Add(AttributeNameEnum.Help, "Help");
        attributeNames.Add(AttributeNameEnum.Visibility, "Visibility");


    }


    /// <summary>
    /// Adds an empty IsCollection marker before the base writes the children;
    /// ItemElementBuilder.WriteReference checks for an element of this name when setting
    /// DisplayValue to BoolTrue. The six empty action containers are appended afterwards, so they
    /// follow the child items in document order.
    /// </summary>
    protected override void WriteChildItems(Reference reference, NodeContext context, IDictionary<AttributeNameEnum, string> attributes, AttributeKeyword keyword, bool review, bool isUidRequest, ref XElement element, ref AttributeReadInfo readInfo)
    {
        element.Add(new XElement("IsCollection"));

        base.WriteChildItems(reference, context, attributes, keyword, review, isUidRequest, ref element, ref readInfo);

        var preEdit = new XElement("PreEditActions");
        var postEdit = new XElement("PostEditActions");
        var preRead = new XElement("PreReadActions");
        var postRead = new XElement("PostReadActions");
        var preWrite = new XElement("PreWriteActions");
        var postWrite = new XElement("PostWriteActions");

        element.Add(preEdit);
        element.Add(postEdit);
        element.Add(preRead);
        element.Add(postRead);
        element.Add(preWrite);
        element.Add(postWrite);

    }


    /// <summary>
    /// Page, Dialog, Window and Group all map to Group, and Table maps to Table, without consulting
    /// the resolver. Menu and every other name go to the resolver obtained for the local name,
    /// starting from NotDefined. The switch uses Name.ToString(), which includes a namespace in
    /// braces when one is present, so a namespaced element always takes the resolver path.
    /// </summary>
    private ImsMenuStyle ResolveMenuStyle(XElement source, Reference reference, NodeContext context)
    {
        ImsMenuStyle ims;

        IMenuStyleResolver resolver = menuStyleResolverFactory.GetResolver(source.Name.LocalName);

        switch (source.Name.ToString())
        {
            case "Menu":
                ims = resolver.ResolveMenuStyle(source, ImsMenuStyle.NotDefined, reference, context);
                break;

            case "Page":
            case "Dialog":
            case "Window":
            case "Group":
                ims = ImsMenuStyle.Group;
                break;

            case "Table":
                ims = ImsMenuStyle.Table;
                break;

            default:
                ims = resolver.ResolveMenuStyle(source, ImsMenuStyle.NotDefined, reference, context);
                break;
        }



        return ims;
    }


    /// <summary>
    /// The bookmark is keyed by the writer or generator type, the concrete type of the referenced
    /// DD item and the reference identifier.
    /// </summary>
    private void WriteUidAttribute(Type generatorType, Reference reference, ref XElement element)
    {
        uidAttributeWriter.AddBookmarkElement(element, generatorType, reference.DdItem.GetType(), reference.Identifier);
    }


    private IElementWriter GetMenuStyleWriter(ImsMenuStyle menuStyle)
    {
        return menuStyleWriterFactory.GetMenuStyleWriter(menuStyle);
    }



    /// <summary>
    /// A StatusException from style resolution is recorded as ElementStatus on the parent and
    /// nothing else is written. Other exceptions propagate.
    /// </summary>
    public void WriteElement(XElement source, XElement parent, Reference reference, NodeContext context, ref AttributeReadInfo readInfo)
    {
        bool bFetched = false;
        XElement element;
        ImsMenuStyle menuStyle = ImsMenuStyle.NotDefined;

        try
        {

            menuStyle = ResolveMenuStyle(source, reference, context);

            bFetched = true;

        }
        catch (StatusException exc)
        {

            statusReporter.AddStatus(parent, "ElementStatus", exc.Status);

        }

        if (!bFetched)
        {
            return;
        }

        // Review is written into the new element first, so it comes before Validity.
        element = new XElement(menuStyleNames[menuStyle]);

        bool bReview = referenceWriter.TryGetReference(source, reference, ref element);

        AddAttributeElements(new Dictionary<AttributeNameEnum, string> { { AttributeNameEnum.Validity, "Validity" } }, context, reference, ref element, ref readInfo);

        // When validity is disabled, the element is dropped before it is attached to parent, so no
        // partial element appears in the output.
        if (!IsValidityEnabled(element, reference.DdItem))
        {
            return;
        }

        // Styles that count as sub-UIDs get only review and node-id data, not child items. Other
        // styles are attached to parent before their children are written.
        if (subUidRules.IsSubUid(menuStyleUidTypes[menuStyle]))
        {
            AddReviewNodeId(reference, context, attributeNames, bReview, ref element, ref readInfo);
            parent.Add(element);
        }
        else
        {
            // Whether the current UID node is a UidRequestNode is passed on to WriteChildItems as
            // isUidRequest.
            bool bHasUidReq = context.UidNode is UidRequestNode;

            parent.Add(element);

            WriteChildItems(reference, context, attributeNames, AttributeKeyword.Items, bReview, bHasUidReq, ref element, ref readInfo);
        }

        // The bookmark is added after element is already in parent and is keyed by the concrete
        // type of the style writer that the factory returns.
        WriteUidAttribute(GetMenuStyleWriter(menuStyle).GetType(), reference, ref element);

    }


    /// <summary>
    /// Unlike WriteElement, a StatusException from style resolution propagates here, and element
    /// joins parent before anything is written into it. Validity is written but not checked, child
    /// items are always written, and the new element is returned.
    /// </summary>
    public XElement UpdateUiElement(XElement source, XElement parent, Reference reference, NodeContext context, ref AttributeReadInfo readInfo)
    {
        ImsMenuStyle ims = ResolveMenuStyle(source, reference, context);

        XElement element = new XElement(menuStyleNames[ims]);



        parent.Add(element);

        //Render Review element
        bool bReview = referenceWriter.TryGetReference(source, reference, ref element);
        bool bHasUidReq = context.UidNode is UidRequestNode;

        AddAttributeElements(new Dictionary<AttributeNameEnum, string> { { AttributeNameEnum.Validity, "Validity" } }, context, reference, ref element, ref readInfo);

        WriteChildItems(reference, context, attributeNames, AttributeKeyword.Items, bReview, bHasUidReq, ref element, ref readInfo);



        WriteUidAttribute(GetMenuStyleWriter(ims).GetType(), reference, ref element);

        return element;

    }


    public void UpdateElementReference(IUidSourceNode sourceNode, XElement parent, Reference reference, NodeContext context, ref AttributeReadInfo readInfo)
    {
        XElement element = new XElement(generatorNames[sourceNode.GeneratorType]);

        //Render Review element
        element.Add(new XElement("Review", false));

        // Review is fixed to false here, unlike in the other two writers, and validity then
        // decides whether anything reaches parent.
        AddAttributeElements(new Dictionary<AttributeNameEnum, string> { { AttributeNameEnum.Validity, "Validity" } }, context, reference, ref element, ref readInfo);

        if (!IsValidityEnabled(element, reference.DdItem))
        {
            return;
        }

        // Label, Help and Visibility are written directly rather than through WriteChildItems, so
        // no IsCollection marker or action containers appear.
        AddAttributeElements(attributeNames, context, reference, ref element, ref readInfo);

        // sourceNode must also implement INode, otherwise the cast throws InvalidCastException.
        // NodeId is stored in its string form.
        element.SetAttributeValue("NodeId", ((INode)sourceNode).NodeId.ToString());

        WriteUidAttribute(sourceNode.GeneratorType, reference, ref element);
        // The element is attached last, after the bookmark, so an early return or an exception
        // above leaves parent unchanged.
        parent.Add(element);


    }


}
