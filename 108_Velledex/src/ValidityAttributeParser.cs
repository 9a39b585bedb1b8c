/*
 * Adds a Plugin child element, which points at a referenced DD item, to an XML node unless
 * validity filtering drops the item. When the validity rule says invalid items should not be
 * added, it reads the Validity attribute through the configuration wrapper and records an
 * attribute failure in readInfo. For items that are kept, it registers an access entry in the
 * reference store and resolves it back through the UID node by the same key to get the target
 * NodeId. It then attaches a bookmark and appends the element. Status exceptions become an
 * ElementStatus record on the node.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;

public class ValidityAttributeParser : IElementWriter, IElementRefUpdater
{
    readonly IStatusXmlFactory m_statusXmlFactory;

    readonly IValidityRule m_validityRule;

    readonly ILogger m_logger;

    readonly IReferenceStore m_uidContext;

    readonly IUidAttributeWriter m_uidAttributeWriter;

    public ValidityAttributeParser(IStatusXmlFactory statusXmlFactory, IValidityRule validityRule, ILogger logger, IReferenceStore uidContext, IUidAttributeWriter uidAttributeWriter)
    {
        m_statusXmlFactory = statusXmlFactory;
        m_validityRule = validityRule;
        m_logger = logger;
        m_uidContext = uidContext;
        m_uidAttributeWriter = uidAttributeWriter;
    }

    public void WriteElement(XElement parent, XElement node, Reference idRef, NodeContext context, ref AttributeReadInfo readInfo)
    {
        try
        {
            // Defaults to adding; only a successfully read Validity value of false clears it.
            bool shouldAdd = true;
            if (!m_validityRule.ShouldAddInvalidItems(idRef.DdItem))
            {
                // UidNode is cast to both IConfigurationNode and INode here, so it must implement
                // both; a failed cast is not a StatusException and is not caught below.
                var configurationNode = (IConfigurationNode)context.UidNode;
                GetAttributesResult attributesResult = ConfigurationSynchronousWrapper.GetAttributes(configurationNode.ConfigurationManager, idRef, configurationNode.WorkspaceHandle, new List<AttributeSpecifier>() { new AttributeSpecifier(AttributeNameEnum.Validity) }, context.CallContext);
                if (attributesResult.Status.IsSuccessful)
                {
                    // Single throws unless exactly one result comes back for the one Validity
                    // attribute requested.
                    AttributeResult validResult = attributesResult.AttributeResults.Single();
                    if (validResult.Status.IsSuccessful)
                    {
                        try
                        {
                            // Unboxing throws if Value is null or not a bool; that is logged and
                            // the item is still added.
                            if (!(bool)validResult.Value)
                            {
                                shouldAdd = false;
                            }
                        }
                        catch (Exception e)
                        {
                            var entry = new LogEntry("Unhandled exception parsing validity.", new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
                            entry.ExtendedProperties.Add("Exception", e);
                            m_logger.Log(entry);
                        }
                    }
                }
                // Reached whenever the rule filters invalid items, whatever the read outcome, so a
                // Validity failure entry is added even when the value was read as true.
                readInfo.Add(new AttributeFailure(AttributeNameEnum.Validity, idRef.Identifier));
            }

            if (shouldAdd)
            {
                // The identifier must implement IFilterableDdAttributeAccessIdentifier; the same
                // index-free key registers the entry and then looks it up, so both calls must use
                // it.
                var accessKey = ((IFilterableDdAttributeAccessIdentifier)idRef.Identifier).GetAttributeAccessKeyWithoutIndexAsString();
                var accessInfo = new AttributeAccessEntry(idRef, ((IConfigurationNode)context.UidNode).WorkspaceHandle, accessKey);
                m_uidContext.AddReference((INode)context.UidNode, accessInfo);
                // Looked up with the key just registered, so the NodeId written below is the
                // target of that access entry.
                var accessReference = ((INode)context.UidNode).GetReference(accessKey, context.CallContext);
                var pluginNode = new XElement("Plugin");
                pluginNode.Add(new XAttribute("NodeId", accessReference.Target.NodeId));
                m_uidAttributeWriter.AddBookmarkElement(pluginNode, GetType(), idRef.DdItem.GetType(), idRef.Identifier);
                node.Add(pluginNode);
            }
        }
        catch (StatusException e)
        {
            // A StatusException from the attribute read or the reference steps leaves an
            // ElementStatus record instead of a Plugin element, because node.Add runs last.
            m_statusXmlFactory.AddStatus(node, "ElementStatus", e.Status);
        }
    }

    public void UpdateElementReference(IUidSourceNode sourceNode, XElement node, Reference idRef, NodeContext context, ref AttributeReadInfo readInfo)
    {
        // Passes node as parent too; WriteElement never reads parent, so this behaves the same as
        // a first write on node.
        WriteElement(node, node, idRef, context, ref readInfo);
    }
}
