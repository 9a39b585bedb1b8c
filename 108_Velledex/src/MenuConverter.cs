/*
 * Builds the XML element for a referenced menu-like item, named after its resolved menu style
 * (Dialog, Group, Menu, Page, Table or Window), and fills it with validity, label, help and
 * visibility attributes, member children, empty action lists and a bookmark. WriteElement and
 * UpdateUiElement resolve the style from the root item's name through GetImsMenuStyle.
 * UpdateElementReference instead takes the name from an existing UID source node's generator type.
 * WriteElement and UpdateElementReference attach nothing when validity is disabled or the node is
 * a HART menu. MemberElementWriter separately adds member name, help and description children,
 * putting a status where a value is absent.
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
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.Uid;
using Velledex.CCS.InformationModel.Framework.Common;

public class MenuConverter : ReferenceWriterBase, IElementWriter, IUiElementUpdater, IElementRefUpdater
{
    private readonly ISubUidRules _SubUidRules;
    private readonly IXmlReferenceWriter _XmlReferenceWriter;
    private readonly IMenuStyleResolverFactory _MenuStyleResolverFactory;
    private readonly IMenuStyleWriterFactory _MenuStyleWriterFactory;
    private readonly IUidAttributeWriter _UidAttributeWriter;
    /// <summary>
    /// Label, Help and Visibility are written for every menu node, while Validity is added on its
    /// own in each entry point before the validity check.
    /// </summary>
    private readonly IDictionary<AttributeNameEnum, string> _MenuNodeAttributeNames = (new Dictionary<AttributeNameEnum, string>());
    /// <summary>
    /// These three lookups cover the same six styles or generators; any key outside them makes an
    /// indexer lookup throw KeyNotFoundException.
    /// </summary>
    private readonly IDictionary<ImsMenuStyle, string> _ImsMenuStyleNames = (new Dictionary<ImsMenuStyle, string>());
    private readonly IDictionary<ImsMenuStyle, UidType> _ImsMenuStyleUidTypes = (new Dictionary<ImsMenuStyle, UidType>());
    private readonly IDictionary<Type, string> _UidGeneratorNames = (new Dictionary<Type, string>());

    public MenuConverter(IDdElementWriterFactory ddElementWriterFactory, ISubUidRules subUidRules, IReferenceStore uidContext, IXmlReferenceWriter xmlReferenceWriter, IProviderLookup providerLookup, IStatusXmlFactory statusXmlFactory, IValidityRule validityRule, ILogger logger, IMenuStyleResolverFactory menuStyleResolverFactory, IDdItemTypeFilter ddItemTypeFilter, IMenuStyleWriterFactory menuStyleWriterFactory, IReferenceValidator referenceValidator, IUidAttributeWriter uidAttributeWriter) : base(ddElementWriterFactory, statusXmlFactory, uidContext, providerLookup, validityRule, ddItemTypeFilter, referenceValidator, logger)
    {
        _SubUidRules = subUidRules;
        _XmlReferenceWriter = xmlReferenceWriter;
        _MenuStyleResolverFactory = menuStyleResolverFactory;
        _MenuStyleWriterFactory = menuStyleWriterFactory;
        _UidAttributeWriter = uidAttributeWriter;
        _ImsMenuStyleNames.Add(ImsMenuStyle.Dialog, "Dialog");
        _ImsMenuStyleNames.Add(ImsMenuStyle.Group, "Group");
        _ImsMenuStyleNames.Add(ImsMenuStyle.Menu, "Menu");
        _ImsMenuStyleNames.Add(ImsMenuStyle.Page, "Page");
        _ImsMenuStyleNames.Add(ImsMenuStyle.Table, "Table");
        _ImsMenuStyleNames.Add(ImsMenuStyle.Window, "Window");
        _ImsMenuStyleUidTypes.Add(ImsMenuStyle.Dialog, UidType.Dialog);
        _ImsMenuStyleUidTypes.Add(ImsMenuStyle.Group, UidType.Group);
        _ImsMenuStyleUidTypes.Add(ImsMenuStyle.Menu, UidType.Menu);
        _ImsMenuStyleUidTypes.Add(ImsMenuStyle.Page, UidType.Page);
        _ImsMenuStyleUidTypes.Add(ImsMenuStyle.Table, UidType.Table);
        _ImsMenuStyleUidTypes.Add(ImsMenuStyle.Window, UidType.Window);
        // Generator names match the style names, so UpdateElementReference produces the same
        // element names as WriteElement for the same kind of node.
        _UidGeneratorNames.Add(typeof(DialogUidGenerator), "Dialog");
        _UidGeneratorNames.Add(typeof(GroupUidGenerator), "Group");
        _UidGeneratorNames.Add(typeof(MenuUidGenerator), "Menu");
        _UidGeneratorNames.Add(typeof(PageUidGenerator), "Page");
        _UidGeneratorNames.Add(typeof(TableUidGenerator), "Table");
        _UidGeneratorNames.Add(typeof(WindowUidGenerator), "Window");
        _MenuNodeAttributeNames.Add(AttributeNameEnum.Label, "Label");
        _MenuNodeAttributeNames.Add(AttributeNameEnum.Help, "Help");
        _MenuNodeAttributeNames.Add(AttributeNameEnum.Visibility, "Visibility");
    }

    public void WriteElement(XElement rootItem, XElement parentElement, Reference reference, NodeContext nodeContext, ref AttributeReadInfo readInfo)
    {
        XElement supportedElement;
        bool attributeSupported;
        ImsMenuStyle imsMenuStyle = ImsMenuStyle.NotDefined;
        bool isResolved = false, isHartMenu = false, isRequestNode;
        try
        {
            // A StatusException during resolution is recorded as ElementStatus on the parent, and
            // the method then returns without writing a menu element.
            imsMenuStyle = GetImsMenuStyle(rootItem, reference, nodeContext, ref isHartMenu);
            isResolved = true;
        }
        catch (StatusException e)
        {
            statusReporter.AddStatus(parentElement, "ElementStatus", e.Status);
        }

        if (!isResolved)
            return;

        // The indexer throws KeyNotFoundException for ImsMenuStyle.NotDefined or any style outside the
        // six mapped in the constructor, and that is not caught as a StatusException.
        supportedElement = new XElement(_ImsMenuStyleNames[imsMenuStyle]);
        // TryGetReference may replace supportedElement through the ref parameter; its result is
        // passed on to child writing as attributeSupported.
        attributeSupported = _XmlReferenceWriter.TryGetReference(rootItem, reference, ref supportedElement);
        // IsValidityEnabled receives supportedElement below, so Validity is added before that
        // check.
        AddAttributeElements(new Dictionary<AttributeNameEnum, string>() { { AttributeNameEnum.Validity, "Validity" } }, nodeContext, reference, ref supportedElement, ref readInfo);
        ProcessElement(rootItem, _MenuNodeAttributeNames, reference, nodeContext, readInfo, supportedElement);

        // isHartMenu is true only for a root named Menu under HART, and in that case, as with
        // disabled validity, the element is never attached to the parent.
        if (!IsValidityEnabled(supportedElement, reference.DdItem) || isHartMenu)
            return;

        // Styles whose UID type is not a sub-UID get their members written into the already
        // attached element, while sub-UID styles get a review node id instead and are attached
        // afterwards.
        if (!_SubUidRules.IsSubUid(_ImsMenuStyleUidTypes[imsMenuStyle]))
        {
            isRequestNode = nodeContext.UidNode is UidRequestNode;
            parentElement.Add(supportedElement);
            WriteChildItems(reference, nodeContext, _MenuNodeAttributeNames, AttributeKeyword.Members, attributeSupported, isRequestNode, ref supportedElement, ref readInfo);
        }
        else
        {
            AddReviewNodeId(reference, nodeContext, _MenuNodeAttributeNames, attributeSupported, ref supportedElement, ref readInfo);
            parentElement.Add(supportedElement);
        }

        // The bookmark is keyed by the runtime type of the style writer the factory returns, not
        // by the style value itself.
        GenerateMenuElement(GetMenuElementType(imsMenuStyle).GetType(), reference, ref supportedElement);
    }

    /// <summary>
    /// Unlike WriteElement, a StatusException from style resolution propagates here, and there is
    /// no validity or HART gate, so the element is always attached and returned.
    /// </summary>
    public XElement UpdateUiElement(XElement rootItem, XElement parentElement, Reference reference, NodeContext nodeContext, ref AttributeReadInfo readInfo)
    {
        bool isHartMenu = false;
        ImsMenuStyle imsMenuStyle = GetImsMenuStyle(rootItem, reference, nodeContext, ref isHartMenu);

        XElement supportedElement = new XElement(_ImsMenuStyleNames[imsMenuStyle]);
        // The element is attached before it is filled, and later changes to this instance remain
        // visible in the parent.
        parentElement.Add(supportedElement);
        bool attributeSupported = _XmlReferenceWriter.TryGetReference(rootItem, reference, ref supportedElement);
        bool isRequestNode = nodeContext.UidNode is UidRequestNode;

        AddAttributeElements(new Dictionary<AttributeNameEnum, string>() { { AttributeNameEnum.Validity, "Validity" } }, nodeContext, reference, ref supportedElement, ref readInfo);
        WriteChildItems(reference, nodeContext, _MenuNodeAttributeNames, AttributeKeyword.Members, attributeSupported, isRequestNode, ref supportedElement, ref readInfo);
        GenerateMenuElement(GetMenuElementType(imsMenuStyle).GetType(), reference, ref supportedElement);

        return supportedElement;
    }

    public void UpdateElementReference(IUidSourceNode sourceNode, XElement parentElement, Reference reference, NodeContext nodeContext, ref AttributeReadInfo readInfo)
    {
        // sourceNode.GeneratorType must be one of the six generator types mapped in the
        // constructor, or the lookup throws.
        XElement supportedElement = new XElement(_UidGeneratorNames[sourceNode.GeneratorType]);
        supportedElement.Add(new XElement("Review", false));
        AddAttributeElements(new Dictionary<AttributeNameEnum, string>() { { AttributeNameEnum.Validity, "Validity" } }, nodeContext, reference, ref supportedElement, ref readInfo);
        bool isHartMenu = false;
        // HART detection here goes by element name, so it applies only to nodes from
        // MenuUidGenerator.
        if (nodeContext.Protocol is HartProtocol && supportedElement.Name == "Menu")
            isHartMenu = true;

        // Returning here leaves the parent untouched, because the element is added only at the
        // end.
        if (!IsValidityEnabled(supportedElement, reference.DdItem) || isHartMenu)
            return;

        AddAttributeElements(_MenuNodeAttributeNames, nodeContext, reference, ref supportedElement, ref readInfo);
        // The source node must also be an INode; otherwise this cast throws InvalidCastException.
        supportedElement.SetAttributeValue("NodeId", ((INode)sourceNode).NodeId.ToString());
        // Here the generator type itself keys the bookmark, instead of a style writer's type.
        GenerateMenuElement(sourceNode.GeneratorType, reference, ref supportedElement);

        parentElement.Add(supportedElement);
    }

    /// <summary>
    /// Wraps the base member writing: an empty IsCollection marker comes before the members, and
    /// six empty action list elements come after them, in a fixed order.
    /// </summary>
    protected override void WriteChildItems(Reference reference, NodeContext nodeContext, IDictionary<AttributeNameEnum, string> nodeAttributeNames, AttributeKeyword keyword, bool attributeSupported, bool isRequestNode, ref XElement supportedElement, ref AttributeReadInfo readInfo)
    {
        XElement preActionsElement, postActionsElement, preReadActionsElement, postReadActionsElement, preWriteActionsElement, postWriteActionsElement;
        supportedElement.Add(new XElement("IsCollection"));
        base.WriteChildItems(reference, nodeContext, nodeAttributeNames, keyword, attributeSupported, isRequestNode, ref supportedElement, ref readInfo);
        preActionsElement = new XElement("PreEditActions");
        postActionsElement = new XElement("PostEditActions");
        preReadActionsElement = new XElement("PreReadActions");
        postReadActionsElement = new XElement("PostReadActions");
        preWriteActionsElement = new XElement("PreWriteActions");
        postWriteActionsElement = new XElement("PostWriteActions");
        supportedElement.Add(preActionsElement);
        supportedElement.Add(postActionsElement);
        supportedElement.Add(preReadActionsElement);
        supportedElement.Add(postReadActionsElement);
        supportedElement.Add(preWriteActionsElement);
        supportedElement.Add(postWriteActionsElement);
    }

    /// <summary>
    /// Worked cases: a root named Table resolves to Group, whatever the resolver returns; a root
    /// named Menu resolves to Dialog when not HART; under HART it keeps the resolver result and
    /// sets isHartMenu; any other root name keeps the resolver result.
    /// </summary>
    private ImsMenuStyle GetImsMenuStyle(XElement rootItem, Reference reference, NodeContext nodeContext, ref bool isHartMenu)
    {
        ImsMenuStyle imsMenuStyle;
        // The flag is reset first, so a true value never carries over from the caller.
        isHartMenu = false;
        // The resolver is chosen by the root item's element name and seeded with
        // ImsMenuStyle.NotDefined; its result stands only for root names not matched below.
        imsMenuStyle = _MenuStyleResolverFactory.GetResolver(rootItem.Name.LocalName).ResolveMenuStyle(rootItem, ImsMenuStyle.NotDefined, reference, nodeContext);
        // XName comparison with a string matches only names with no namespace, so a namespaced
        // root falls through to the resolver result.
        if (rootItem.Name == "Page" || rootItem.Name == "Window" || rootItem.Name == "Dialog" || rootItem.Name == "Group" || rootItem.Name == "Table")
        {
            imsMenuStyle = ImsMenuStyle.Group;
        }
        else if (rootItem.Name == "Menu")
        {
            if (nodeContext.Protocol is HartProtocol)
                isHartMenu = true;
            else
                imsMenuStyle = ImsMenuStyle.Dialog;
        }
        return imsMenuStyle;
    }

    /// <summary>
    /// Delegates to the UID attribute writer, which receives the element, the generator or writer
    /// type, the item's runtime type and the reference identifier.
    /// </summary>
    private void GenerateMenuElement(Type type, Reference reference, ref XElement element)
    {
        _UidAttributeWriter.AddBookmarkElement(element, type, reference.DdItem.GetType(), reference.Identifier);
    }

    private IElementWriter GetMenuElementType(ImsMenuStyle imsMenuStyle)
    {
        return _MenuStyleWriterFactory.GetMenuStyleWriter(imsMenuStyle);
    }
}

/// <summary>
/// Adds the member fields of a reference as child elements, for use by writers that handle member
/// references.
/// </summary>
public static class MemberElementWriter
{
    public static void AddMemberElements(XElement supportedItem, Reference reference, IStatusXmlFactory statusXmlFactory)
    {
        MemberReference memberReference;
        XElement memberName, memberHelp, memberDescription;
        // A reference that is not a MemberReference leaves memberReference null, and all three
        // elements then carry only a status.
        memberReference = reference as MemberReference;

        memberName = new XElement("MemberName");
        memberHelp = new XElement("MemberHelp");
        memberDescription = new XElement("MemberDescription");

        if (memberReference != null)
        {
            memberName.Add(memberReference.MemberName);

            // A help value is written only when defined; otherwise the element holds an
            // AttributeStatus, so the element is present in both cases.
            if (memberReference.MemberHelp.IsDefined)
            {
                memberHelp.Add(memberReference.MemberHelp.Value);
            }
            else
            {
                statusXmlFactory.AddStatus(memberHelp, "AttributeStatus", new Status(StatusCodes.CommonStatus.Success, StatusType.Supported, false));
            }


            // The description follows the same rule as help: its value when defined, otherwise an
            // AttributeStatus.
            if (memberReference.MemberDescription.IsDefined)
            {
                memberDescription.Add(memberReference.MemberDescription.Value);
            }
            else
            {
                statusXmlFactory.AddStatus(memberDescription, "AttributeStatus", new Status(StatusCodes.CommonStatus.Success, StatusType.Supported, false));
            }
        }
        else
        {
            // Each of the three elements gets its own status, so consumers find the same child set
            // in every case.
            statusXmlFactory.AddStatus(memberName, "AttributeStatus", new Status(StatusCodes.CommonStatus.Success, StatusType.Supported, false));
            statusXmlFactory.AddStatus(memberHelp, "AttributeStatus", new Status(StatusCodes.CommonStatus.Success, StatusType.Supported, false));
            statusXmlFactory.AddStatus(memberDescription, "AttributeStatus", new Status(StatusCodes.CommonStatus.Success, StatusType.Supported, false));
        }

        // The three children are always appended in this order (name, help, description), whatever
        // the reference type.
        supportedItem.Add(memberName);
        supportedItem.Add(memberHelp);
        supportedItem.Add(memberDescription);
    }
}
