/*
 * Builds an Image element for a referenced item and adds it to a parent, unless the item is judged
 * invalid. Validity comes from up to two configuration reads. For Menu and Table source elements,
 * a false Visibility marks the image hidden, and a hidden image is dropped unless the validity
 * rule allows invalid items. When the rule does not allow them, a false Validity attribute also
 * drops the image. A kept image registers an image reference candidate on the node, takes the node
 * id of the resulting reference, has the reference writer replace the source reference, and gets a
 * bookmark before it is added to the parent. A StatusException becomes an ElementStatus on the
 * parent, and UpdateElementReference runs the same path with the source element as the parent.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.DotNet.Interfaces;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;

public class ValidityImageBuilder : IElementWriter, IElementRefUpdater
{
    private readonly IReferenceStore m_UidContext;
    private readonly IXmlReferenceWriter m_ReferenceWriter;
    private readonly IStatusXmlFactory m_StatusXmlFactory;
    private readonly IValidityRule m_ValidityRule;
    private readonly ILogger m_logger;
    private readonly IDotNetWrapper m_wrapper;
    private readonly IUidAttributeWriter m_UidAttributeWriter;

    public ValidityImageBuilder(IReferenceStore uidContext, IXmlReferenceWriter referenceWriter, IStatusXmlFactory statusXmlFactory, IValidityRule validityRule, ILogger logger, IDotNetWrapper wrapper, IUidAttributeWriter uidAttributeWriter)
    {
        m_UidContext = uidContext;
        m_ReferenceWriter = referenceWriter;
        m_StatusXmlFactory = statusXmlFactory;
        m_ValidityRule = validityRule;
        m_logger = logger;
        m_wrapper = wrapper;
        m_UidAttributeWriter = uidAttributeWriter;
    }

    public void WriteElement(XElement element, XElement parent, Reference item, NodeContext context, ref AttributeReadInfo readInfo)
    {
        try
        {
            // Stays true unless the image is hidden or its Validity attribute is read successfully
            // and is false; a failed read still lets the image through.
            var isValid = true;
            var xElement = new XElement("Image");
            // A hidden image counts as invalid; its temporary Validity child is removed again.
            ProcessVisibility(element, item, context, readInfo, xElement);
            // A Validity child exists only when ProcessVisibility found the item hidden. The rule
            // then decides: if invalid items are allowed the image is kept, otherwise isValid
            // turns false.
            if (xElement.Element("Validity") != null)
            {
                isValid = m_ValidityRule.ShouldAddInvalidItems(item.DdItem);
                xElement.Element("Validity").Remove();
            }
            // Validity is read only when invalid items are not allowed. When they are allowed,
            // nothing in this method can make isValid false, so the image is always written.
            if (!m_ValidityRule.ShouldAddInvalidItems(item.DdItem))
            {
                var configurationNode = (IConfigurationNode)context.UidNode;
                var getAttributesResult = ConfigurationSynchronousWrapper.GetAttributes(configurationNode.ConfigurationManager, item, configurationNode.WorkspaceHandle, new List<AttributeSpecifier> { new AttributeSpecifier(AttributeNameEnum.Validity) }, context.CallContext);
                if (getAttributesResult.Status.IsSuccessful)
                {
                    // Exactly one attribute was requested, so Single expects exactly one result.
                    var attributeResult = getAttributesResult.AttributeResults.Single();
                    if (attributeResult.Status.IsSuccessful)
                    {
                        try
                        {
                            // A value that is not a boolean makes this cast throw; the exception
                            // is only logged, and isValid keeps its current value.
                            if (!(bool)attributeResult.Value)
                            {
                                isValid = false;
                            }
                        }
                        catch (Exception ex)
                        {
                            var logEntry = new LogEntry("Unhandled exception parsing validity.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
                            logEntry.ExtendedProperties.Add("Exception", ex);
                            m_logger.Log(logEntry);
                        }
                    }
                }
                readInfo.Add(new AttributeFailure(AttributeNameEnum.Validity, item.Identifier));
            }
            // For example, if the rule disallows invalid items, Visibility is true and Validity is
            // false, the method returns here with nothing added to parent and no status.
            if (!isValid)
            {
                return;
            }
            // The attribute access key without its index is used both as the class key of the
            // reference candidate and as the key for looking the node reference up again.
            var associatedFileClass = ((IFilterableDdAttributeAccessIdentifier)item.Identifier).GetAttributeAccessKeyWithoutIndexAsString();
            var imsMenuStyle = default(ImsMenuStyle);
            // Case-insensitive parse of the source element name; any name that is not a menu style
            // falls back to NotDefined.
            if (!m_wrapper.EnumTryParse(element.Name.LocalName, true, out imsMenuStyle))
            {
                imsMenuStyle = ImsMenuStyle.NotDefined;
            }

            var reference = new ImageReferenceCandidate(associatedFileClass, item, imsMenuStyle);
            // The candidate is registered before GetReference looks up the same key on the node,
            // and the target of that reference supplies the NodeId.
            m_UidContext.AddReference((INode)context.UidNode, reference);
            var nodeReference = ((INode)context.UidNode).GetReference(associatedFileClass, context.CallContext);
            xElement.Add(new XAttribute("NodeId", nodeReference.Target.NodeId));
            m_ReferenceWriter.ReplaceReference(element, item, xElement);
            AddUidAttribute(item, ref xElement);
            // The image joins the parent only after every step above succeeded. A StatusException
            // raised earlier leaves the parent without the image and with an ElementStatus
            // instead.
            parent.Add(xElement);
        }
        catch (StatusException statusException)
        {
            m_StatusXmlFactory.AddStatus(parent, "ElementStatus", statusException.Status);
        }
    }

    /// <summary>
    /// Only Menu and Table elements are checked; a false Visibility is logged and sets a
    /// Validity child to "false".
    /// </summary>
    private void ProcessVisibility(XElement element, Reference item, NodeContext context, AttributeReadInfo readInfo, XElement xElement)
    {
        if (element.Name == "Menu" || element.Name == "Table")
        {
            var configurationNode = (IConfigurationNode)context.UidNode;
            var getAttributesResult = ConfigurationSynchronousWrapper.GetAttributes(configurationNode.ConfigurationManager, item, configurationNode.WorkspaceHandle, new List<AttributeSpecifier> { new AttributeSpecifier(AttributeNameEnum.Visibility) }, context.CallContext);
            if (getAttributesResult.Status.IsSuccessful)
            {
                var attributeResult = getAttributesResult.AttributeResults.Single();
                // A failed read or a true Visibility leaves xElement unchanged, so the image is
                // not treated as hidden.
                if (attributeResult.Status.IsSuccessful && !(bool)attributeResult.Value)
                {
                    var validityElement = xElement.Element("Validity");
                    // An existing Validity child is reused, so the image carries at most one.
                    if (validityElement == null)
                    {
                        validityElement = new XElement("Validity");
                        xElement.Add(validityElement);
                    }
                    validityElement.Value = "false";
                    var logEntry = new LogEntry("Resetting Validity to false due to Visibility being false within a Menu or Table.", new List<string> { "General", "Information Model" }, null, TraceEventType.Information);
                    m_logger.Log(logEntry);
                }
            }
            readInfo.Add(new AttributeFailure(AttributeNameEnum.Visibility, item.Identifier));
        }
    }

    /// <summary>
    /// Passing element as both the source and the parent adds the new Image inside the element
    /// being updated, with the same visibility and validity checks applied.
    /// </summary>
    public void UpdateElementReference(IUidSourceNode sourceNode, XElement element, Reference item, NodeContext context, ref AttributeReadInfo readInfo)
    {
        WriteElement(element, element, item, context, ref readInfo);
    }

    /// <summary>
    /// The bookmark is built from this builder's own type, the item's DdItem type and the item's
    /// identifier.
    /// </summary>
    private void AddUidAttribute(Reference item, ref XElement xElement)
    {
        m_UidAttributeWriter.AddBookmarkElement(xElement, GetType(), item.DdItem.GetType(), item.Identifier);
    }
}
