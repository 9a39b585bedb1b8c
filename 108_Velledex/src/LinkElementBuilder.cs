/*
 * Writes the XML for a link item: a Link element holding an Items element is added to the source
 * element, the link's single child reference is fetched from configuration, and writing that child
 * is handed to the element writer the factory picks for the child's item type. Each failure the
 * method checks for ends with a status inside Items rather than an exception: a failed fetch, no
 * children, a child type the filter rejects for links, an exception from the child writer, or a
 * child writer that added nothing. A Menu child under a Table-styled parent also gets a
 * TableOverride marker, which LinkMenuStyleResolver turns back into the Table style.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using DDItem = Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;

public class LinkElementBuilder : IElementWriter
{
    private readonly IDdElementWriterFactory m_ElementWriterFactory;
    private readonly IStatusXmlFactory m_StatusXmlFactory;
    private readonly ILogger m_logger;
    private readonly IDdItemTypeFilter m_ItemTypeFilter;
    private readonly IMenuStyleWriterFactory m_MenuStyleWriterFactory;

    public LinkElementBuilder(IMenuStyleWriterFactory menuStyleWriterFactory, IDdElementWriterFactory elementWriterFactory, IStatusXmlFactory statusXmlFactory, IDdItemTypeFilter itemTypeFilter, ILogger logger)
    {
        m_ElementWriterFactory = elementWriterFactory;
        m_StatusXmlFactory = statusXmlFactory;
        m_logger = logger;
        m_ItemTypeFilter = itemTypeFilter;
        m_MenuStyleWriterFactory = menuStyleWriterFactory;
    }

    public void WriteElement(XElement element, XElement parent, Reference item, NodeContext context, ref AttributeReadInfo readInfo)
    {
        List<Reference> children;
        // The parent menu style is read before anything else, and the cast requires the context's
        // node to implement ILinkNode.
        var parentMenuStyle = ((ILinkNode)context.UidNode).ParentMenuStyle;

        // Link and its Items child are attached to the element first, so every status written
        // below lands in output that is already part of the element tree.
        var linkElement = new XElement("Link");
        element.Add(linkElement);
        var xElementItems = new XElement("Items");
        linkElement.Add(xElementItems);

        // The Link request is recorded before the read, so it is listed even when fetching the
        // children fails.
        readInfo.Add(new AttributeRequest(AttributeKeyword.Link, item.Identifier));
        var childrenStatus = ConfigurationSynchronousWrapper.TryGetChildren((IConfigurationNode)context.UidNode, context.CallContext, item, AttributeKeyword.Link, out IEnumerable<Reference> childResults);

        if (childrenStatus.IsSuccessful)
        {
            children = childResults.ToList();
        }
        else
        {
            m_StatusXmlFactory.AddStatus(xElementItems, "AttributeStatus", childrenStatus);
            return;
        }

        if (!children.Any())
        {
            m_StatusXmlFactory.AddStatus(xElementItems, "AttributeStatus", new Status(StatusCodes.CommonStatus.NoItems, StatusType.Error, false));
            return;
        }

        try
        {
            // Single throws when the link resolves to more than one child, and that lands in the
            // general catch below; for example, two children give an Unknown status in Items and a
            // log entry.
            var child = children.Single();
            if (!m_ItemTypeFilter.IsMatchingDdItem(typeof(DDItem.Link), child.DdItem))
            {
                var elementStatus = new Status(StatusCodes.InformationModelStatus.InvalidLinkedResolvedType, StatusType.Error, false);
                m_StatusXmlFactory.AddStatus(xElementItems, "ElementStatus", elementStatus);
                var logEntry = new LogEntry($"Unsupported child DdItem {child.DdItem.GetType()} found for DdItem {item.DdItem.GetType()} ", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
                logEntry.ExtendedProperties.Add("Node", context.UidNode);
                logEntry.ExtendedProperties.Add("Status", elementStatus);
                m_logger.Log(logEntry);
                return;
            }
            // The type comparison is exact, so only a child whose DdItem is exactly Menu gets the
            // marker, and only when the parent style is Table.
            if (child.DdItem.GetType() == typeof(DDItem.Menu))
            {
                if (parentMenuStyle == ImsMenuStyle.Table)
                {
                    linkElement.Add(new XElement("TableOverride"));
                }
            }
            // The child writer gets Link as its source element and Items as the parent to fill,
            // and it shares the same readInfo.
            m_ElementWriterFactory.GetDdElementWriter(child.DdItem).WriteElement(linkElement, xElementItems, child, context, ref readInfo);
            // If Items is still empty after the child writer ran, the child produced nothing, and
            // this is reported the same way as having no children.
            if (xElementItems.IsEmpty)
            {
                m_StatusXmlFactory.AddStatus(xElementItems, "AttributeStatus", new Status(StatusCodes.CommonStatus.NoItems, StatusType.Error, false));
            }
        }
        catch (StatusException statusException)
        {
            m_StatusXmlFactory.AddStatus(xElementItems, "AttributeStatus", statusException.Status);
        }
        catch (Exception ex)
        {
            m_StatusXmlFactory.AddStatus(xElementItems, "AttributeStatus", new Status(StatusCodes.InformationModelStatus.Unknown, StatusType.Error, false));
            var logEntry = new LogEntry("Problem generating Link Uid.", new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
            logEntry.ExtendedProperties.Add("Exception", ex);
            m_logger.Log(logEntry);
        }
    }
}
