/*
 * Turns a menu-style DD item into an XML element named after its resolved style (Dialog, Group,
 * Menu, Page, Table or Window) and attaches it to a parent element. GetMenuType first asks a
 * resolver chosen by the configuration root's name for the style, then overrides it from that root
 * name and the protocol. The three public entry points then fill the element: reference data, a
 * Validity element, standard attributes, then either a review node id or child items with empty
 * action placeholders. Each ends with a bookmark element through SetImsStyleType. The lookup
 * tables filled in the constructor are shared by all calls and never change afterwards.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.Uid;

/// <summary>
/// Serves three roles on one object: first-time element writing, rebuilding a UI element, and
/// appending a reference to an existing UID node; shared reference and attribute handling comes
/// from ReferenceWriterBase.
/// </summary>
public class MenuXmlBuilder : ReferenceWriterBase, IElementWriter, IUiElementUpdater, IElementRefUpdater
{
	#region Constructors and Destructors

    public MenuXmlBuilder(IDdElementWriterFactory ddElementWriterFactory, ISubUidRules subUidRules,
                          IReferenceStore uidContext, IXmlReferenceWriter referenceWriter,
                          IProviderLookup providerLookup, IStatusXmlFactory statusXmlFactory,
                          IValidityRule validityRule, ILogger logger,
                          IMenuStyleResolverFactory menuStyleResolverFactory, IDdItemTypeFilter ddItemTypeFilter,
                          IMenuStyleWriterFactory menuStyleWriterFactory, IReferenceValidator referenceValidator,
                          IUidAttributeWriter uidAttributeWriter)
        : base(ddElementWriterFactory, statusXmlFactory, uidContext, providerLookup, validityRule, ddItemTypeFilter,
               referenceValidator, logger)
	{
        // The four arguments besides uidAttributeWriter are kept here; the other eight go to the
        // base class.
        this.subUidRules = subUidRules;
        this.referenceWriter = referenceWriter;
        this.menuStyleResolverFactory = menuStyleResolverFactory;
        this.menuStyleWriterFactory = menuStyleWriterFactory;
        this.uidAttributeWriter = uidAttributeWriter;
        // The three tables are keyed by the same six styles, so a style missing from any of them
        // makes the lookups in WriteElement and UpdateUiElement throw KeyNotFoundException,
        // including ImsMenuStyle.NotDefined when the resolver returns it unchanged.
        imsMenuStyles.Add(ImsMenuStyle.Dialog, "Dialog");
        imsMenuStyles.Add(ImsMenuStyle.Group, "Group");
        imsMenuStyles.Add(ImsMenuStyle.Menu, "Menu");
        imsMenuStyles.Add(ImsMenuStyle.Page, "Page");
        imsMenuStyles.Add(ImsMenuStyle.Table, "Table");
        imsMenuStyles.Add(ImsMenuStyle.Window, "Window");
        imsUidTypes.Add(ImsMenuStyle.Dialog, UidType.Dialog);
        imsUidTypes.Add(ImsMenuStyle.Group, UidType.Group);
        imsUidTypes.Add(ImsMenuStyle.Menu, UidType.Menu);
        imsUidTypes.Add(ImsMenuStyle.Page, UidType.Page);
        imsUidTypes.Add(ImsMenuStyle.Table, UidType.Table);
        imsUidTypes.Add(ImsMenuStyle.Window, UidType.Window);
        imsMenuNodeNameFromDdItemType.Add(typeof(DialogUidGenerator), "Dialog");
        imsMenuNodeNameFromDdItemType.Add(typeof(GroupUidGenerator), "Group");
        imsMenuNodeNameFromDdItemType.Add(typeof(MenuUidGenerator), "Menu");
        imsMenuNodeNameFromDdItemType.Add(typeof(PageUidGenerator), "Page");
        imsMenuNodeNameFromDdItemType.Add(typeof(TableUidGenerator), "Table");
        imsMenuNodeNameFromDdItemType.Add(typeof(WindowUidGenerator), "Window");
        // These three attributes are the standard set passed to ProcessElement, AddReviewNodeId,
        // WriteChildItems and AddAttributeElements; Validity is handled separately because later
        // steps test it.
        standardMenuAttributes.Add(AttributeNameEnum.Label, "Label");
        standardMenuAttributes.Add(AttributeNameEnum.Help, "Help");
        standardMenuAttributes.Add(AttributeNameEnum.Visibility, "Visibility");
	}
	
	#endregion

	#region Public Methods
    /// <summary>
    /// Writes the XML element of a menu style DD item.
    /// </summary>
    /// <param name="fullConfiguration">The node that represents the entire configuration fragment and references that
    /// were passed to the Node Tree Service to construct the tree.</param>
    /// <param name="parent">The XML data representation of the parent in this conversion.</param>
    /// <param name="reference">The DD item reference that triggered this conversion.</param>
    /// <param name="context">The node context that triggered this conversion.</param>
    /// <param name="readInfo">The attribute read information of the node tree construction process.</param>
    public void WriteElement(XElement fullConfiguration, XElement parent, Reference reference, NodeContext context, ref AttributeReadInfo readInfo)
    {
        ImsMenuStyle uiType = ImsMenuStyle.NotDefined;
        bool menuTypeResolved = false;
        bool isElementType = false;

        try
        {
            // GetMenuType may throw StatusException; the flag below is set only if it returns, so
            // a failed resolution leaves the style at NotDefined and the method stops.
            uiType = GetMenuType(fullConfiguration, reference, context, ref isElementType);
            menuTypeResolved = true;
        }
        catch (StatusException exception)
        {
            // The failure is recorded as an ElementStatus on the parent, and no menu element is
            // produced for this reference.
            statusReporter.AddStatus(parent, "ElementStatus", exception.Status);
        }

        if (!menuTypeResolved)
        {
            return;
        }

        // The element name follows the style, so a style resolved as Group gives a Group element
        // whatever the configuration root was called.
        var element = new XElement(imsMenuStyles[uiType]);

        // The element is passed by ref, so the local may refer to a different element afterwards;
        // the returned flag is carried into the review and child-item steps.
        var isEditDisplay = referenceWriter.TryGetReference(fullConfiguration, reference, ref element);

        /// Validity
        AddAttributeElements(new Dictionary<AttributeNameEnum, string> { { AttributeNameEnum.Validity, "Validity" } },
                             context, reference, ref element, ref readInfo);

        ProcessElement(fullConfiguration,
                       standardMenuAttributes,
                       reference,
                       context,
                       readInfo, element);

        // If validity is off, or the HART Menu case flagged the item as an element type, the built
        // element is never added to parent, so nothing appears in the output.
        if (!IsValidityEnabled(element, reference.DdItem) || isElementType)
        {
            return;
        }

        // Sub-UID styles get only a review node id and are attached after it is written; other
        // styles are attached first and then filled with their child items.
        if (subUidRules.IsSubUid(imsUidTypes[uiType]))
        {
            AddReviewNodeId(reference, context, standardMenuAttributes, isEditDisplay, ref element, ref readInfo);
            parent.Add(element);
        }
        else
        {
            // Child items are marked as a collection only when the current UID node is a
            // UidRequestNode.
            var isCollection = context.UidNode is UidRequestNode;
            parent.Add(element);
            WriteChildItems(reference, context, standardMenuAttributes, AttributeKeyword.Elements, isEditDisplay, isCollection, ref element, ref readInfo);
        }

        // The bookmark records the runtime type of the style's writer from the factory, not the
        // ImsMenuStyle value itself.
        SetImsStyleType(GetMenuFromUiType(uiType).GetType(), reference, ref element);
    }
    
    /// <summary>
    /// Unlike WriteElement, a StatusException from GetMenuType escapes to the caller, the element
    /// is attached before it is filled, and there is no validity or element-type check, so child
    /// items are always written.
    /// </summary>
    public XElement UpdateUiElement(XElement fullConfiguration, XElement parent, Reference reference, NodeContext context, ref AttributeReadInfo readInfo)
    {
        bool child = false;
        ImsMenuStyle uiType = GetMenuType(fullConfiguration, reference, context, ref child);
        var element = new XElement(imsMenuStyles[uiType]);
        parent.Add(element);
        var isEditDisplay = referenceWriter.TryGetReference(fullConfiguration, reference, ref element);
        var isCollection = context.UidNode is UidRequestNode;
        AddAttributeElements(new Dictionary<AttributeNameEnum, string> { { AttributeNameEnum.Validity, "Validity" } },                                       
                             context, reference, ref element, ref readInfo);
        WriteChildItems(reference, context, standardMenuAttributes, AttributeKeyword.Elements, isEditDisplay, isCollection, ref element, ref readInfo);
        SetImsStyleType(GetMenuFromUiType(uiType).GetType(), reference, ref element);

        return element;
    }

    public void UpdateElementReference(IUidSourceNode uidNode, XElement parent, Reference reference, NodeContext context,
                                       ref AttributeReadInfo readInfo)
    {
        // The element name comes from the node's generator type; a generator outside the six
        // mapped ones throws KeyNotFoundException.
        var appended = new XElement(imsMenuNodeNameFromDdItemType[uidNode.GeneratorType]);

        // Starts with a Review element set to false, ahead of every other child.
        appended.Add(new XElement("Review", false));
        
        /// Validity
        AddAttributeElements(new Dictionary<AttributeNameEnum, string> { { AttributeNameEnum.Validity, "Validity" } },                                       
                             context, reference, ref appended, ref readInfo);

        var isElementType = false;
        // Mirrors the HART Menu rule in GetMenuType, here tested on the element name: such items
        // end at the check below without being attached.
        if (context.Protocol is HartProtocol && appended.Name == "Menu")
        {
            isElementType = true;
        }

        if (!IsValidityEnabled(appended, reference.DdItem) || isElementType)
        {
            return;
        }

        // Standard attributes are read only after validity passed, so a hidden or invalid item
        // costs no further reads.
        AddAttributeElements(standardMenuAttributes, context, reference, ref appended, ref readInfo);

        // The NodeId attribute requires the UID node to also implement INode; otherwise the cast
        // throws InvalidCastException.
        appended.SetAttributeValue("NodeId", ((INode)uidNode).NodeId.ToString());
        SetImsStyleType(uidNode.GeneratorType, reference, ref appended);

        // Attached last, so the parent never holds a partly built element.
        parent.Add(appended);
    }

	#endregion

	#region Protected Methods

    protected override void WriteChildItems(Reference reference, NodeContext context, IDictionary<AttributeNameEnum, string> attributes,
                                            AttributeKeyword keyword, bool isEditDisplay, bool isCollection,
                                            ref XElement element, ref AttributeReadInfo readInfo)
    {
        // The IsCollection element is added empty and before the base children, so it precedes
        // them in document order.
        element.Add(new XElement("IsCollection"));
        base.WriteChildItems(reference, context, attributes, keyword, isEditDisplay, isCollection, ref element, ref readInfo);

        // Six empty action placeholders follow the child items in a fixed order: edit, read and
        // write, each as pre then post.
        var preEditActions = new XElement("PreEditActions");
        var postEditActions = new XElement("PostEditActions");
        var preReadActions = new XElement("PreReadActions");
        var postReadActions = new XElement("PostReadActions");
        var preWriteActions = new XElement("PreWriteActions");
        var postWriteActions = new XElement("PostWriteActions");
        element.Add(preEditActions);
        element.Add(postEditActions);
        element.Add(preReadActions);
        element.Add(postReadActions);
        element.Add(preWriteActions);
        element.Add(postWriteActions);
    }
	#endregion

	#region Methods

    private ImsMenuStyle GetMenuType(XElement fullConfiguration, Reference reference, NodeContext context, ref bool isElementType)
    {
        isElementType = false;
        // The resolver is chosen by the root's local name and starts from NotDefined; its answer
        // stays only when the root name matches none of the branches below.
        ImsMenuStyle uiType = menuStyleResolverFactory.GetResolver(fullConfiguration.Name.LocalName)
                                          .ResolveMenuStyle(fullConfiguration, ImsMenuStyle.NotDefined, reference, context);

        // These XName comparisons convert each string to a name without a namespace, so a
        // namespaced root matches no branch and keeps the resolver's style.
        if (fullConfiguration.Name == "Page" || fullConfiguration.Name == "Window" ||
            fullConfiguration.Name == "Dialog" || fullConfiguration.Name == "Group" ||
            fullConfiguration.Name == "Table")
        {
            // Example: a root named Window resolves to Group, so the output element is Group, not
            // Window.
            uiType = ImsMenuStyle.Group;
        }
        else if (fullConfiguration.Name == "Menu")
        {
            // Under HART a Menu root keeps the resolver's style and flags the item as an element
            // type, which makes WriteElement skip it; other protocols turn it into Dialog.
            if (context.Protocol is HartProtocol)
            {
                isElementType = true;
            }
            else
            {
                uiType = ImsMenuStyle.Dialog;
            }
        }

        return uiType;
    }

    private void SetImsStyleType(Type uiType, Reference reference, ref XElement element)
    {
        // Passes the style or generator type together with the DD item's runtime type and
        // identifier, so the bookmark ties the element back to its source item.
        uidAttributeWriter.AddBookmarkElement(element, uiType, reference.DdItem.GetType(), reference.Identifier);
    }

    private IElementWriter GetMenuFromUiType(ImsMenuStyle uiType)
    {
        return menuStyleWriterFactory.GetMenuStyleWriter(uiType);
    }
	#endregion
	
	#region Private Read-Only Fields
    private readonly ISubUidRules subUidRules;
    private readonly IXmlReferenceWriter referenceWriter;
    private readonly IMenuStyleResolverFactory menuStyleResolverFactory;
    private readonly IMenuStyleWriterFactory menuStyleWriterFactory;
    private readonly IUidAttributeWriter uidAttributeWriter;
    /// <summary>
    /// The standard attribute set, filled once in the constructor.
    /// </summary>
    private readonly IDictionary<AttributeNameEnum, string> standardMenuAttributes = new Dictionary<AttributeNameEnum, string>();
    private readonly IDictionary<ImsMenuStyle, string> imsMenuStyles = new Dictionary<ImsMenuStyle, string>();
    private readonly IDictionary<ImsMenuStyle, UidType> imsUidTypes = new Dictionary<ImsMenuStyle, UidType>();
    /// <summary>
    /// Maps a UID generator type to the element name used by UpdateElementReference.
    /// </summary>
    private readonly IDictionary<Type, string> imsMenuNodeNameFromDdItemType = new Dictionary<Type, string>();
	#endregion
}
