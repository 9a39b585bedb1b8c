/*
 * Writes a reference's child items into XML. WriteChildItems first emits the reference's attribute
 * elements, then fetches its children under the given keyword and prunes them with FilterChildren.
 * It hands each remaining child to the element writer chosen for that child's DD item type, and
 * all of them land under one Items element. FilterChildren relies on ResolveMenuStyle, which picks
 * a resolver by the XML element's local name and seeds it with the style from the menu style
 * provider.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;
using ReferenceIdentifier = Velledex.CCS.Common.Data.ReferenceIdentifier;

public abstract class ChildItemWriterBase : ReferenceWriterBase
{
    protected readonly IMenuStyleResolverFactory menuFactory;
    /// <summary>
    /// Supplies the starting menu style for a child; the resolver picked through menuFactory may
    /// then override it.
    /// </summary>
    protected readonly IMenuStyleProvider styleResolver;

    protected ChildItemWriterBase(
        IDdElementWriterFactory writerFactory,
        IStatusXmlFactory statusReporter,
        IReferenceStore uidContext,
        IProviderLookup providerLookup,
        IValidityRule validityRule,
        IDdItemTypeFilter childTypeChecker,
        IReferenceValidator referenceValidator,
        ILogger logger,
        IMenuStyleResolverFactory menuFactory,
        IMenuStyleProvider styleResolver)
        : base(writerFactory, statusReporter, uidContext, providerLookup, validityRule, childTypeChecker, referenceValidator,
            logger)
    {
        this.menuFactory = menuFactory;
        this.styleResolver = styleResolver;
    }

    protected override void WriteChildItems(
        Reference identifier,
        NodeContext resolution,
        IDictionary<AttributeNameEnum, string> attributes,
        AttributeKeyword childKeyword,
        bool discreteSubIndex,
        bool asOneUid,
        ref XElement node,
        ref AttributeReadInfo readInfo)
    {
        AddAttributeElements(attributes, resolution, identifier, ref node, ref readInfo);

        Status result = ConfigurationSynchronousWrapper.TryGetChildren((IConfigurationNode)resolution.UidNode,
            resolution.CallContext, identifier, childKeyword, out IEnumerable<Reference> children);

        // Items is attached before the status check, so a failed child lookup still leaves an
        // Items element carrying the AttributeStatus.
        XElement itemsNode = new XElement("Items");
        node.Add(itemsNode);

        if (!result.IsSuccessful)
        {
            statusReporter.AddStatus(itemsNode, "AttributeStatus", result);
            return;
        }

        // The child read is recorded in readInfo only when the lookup succeeded.
        readInfo.Add(new AttributeRequest(childKeyword, identifier.Identifier));

        // FilterChildren copies the children into a list, so the loop walks a pruned snapshot
        // rather than the original sequence.
        IEnumerator<Reference> enumerator = FilterChildren(children, node, resolution).GetEnumerator();

        try 
        {
            while (enumerator.MoveNext()) 
            {
                Reference child = enumerator.Current;

                // A child whose DD item type doesn't fit the parent's type adds an ElementStatus
                // error to Items and a log entry, then is skipped while the loop goes on.
                if (!childTypeChecker.IsMatchingDdItem(identifier.DdItem.GetType(), child.DdItem))
                {
                    Status dataSourceErrorStatus = new Status(StatusCodes.InformationModelStatus.DDItemAttributeError,
                        StatusType.Error, false);

                    statusReporter.AddStatus(itemsNode, "ElementStatus", dataSourceErrorStatus);

                    var logEntry =
                        new LogEntry(
                            $"Unsupported child DdItem {child.DdItem.GetType()} found for DdItem {identifier.DdItem.GetType()} ",
                            new List<string>() {"General", "Information Model"},
                            null,
                            System.Diagnostics.TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Node", resolution.UidNode);
                    logEntry.ExtendedProperties.Add("Status", dataSourceErrorStatus);
                    logger.Log(logEntry);
                    continue;
                }

                // Children that fail the validity or visibility rules are dropped without any
                // status.
                if (!IsValidityEnabled(child, discreteSubIndex) || !IsChildVisible(child, resolution, asOneUid))
                    continue;

                // node is passed as the metadata element and itemsNode as the insert target, so
                // each child writer appends inside Items.
                writerFactory.GetDdElementWriter(child.DdItem)
                    .WriteElement(node, itemsNode, child, resolution, ref readInfo);
            }
        }
        finally
        {
            if (enumerator != null)
            {
                enumerator.Dispose();
            }
        }
    }

    /// <summary>
    /// Walks the children from last to first and removes Variable children that sit between two
    /// Menu children whose resolved style is Window, with only Variables between them. Any other
    /// item, or a Menu of another style, resets the scan. For example, [W0, V1, V2, W3] becomes
    /// [W0, W3]: W3 sets the flag, V2 and V1 are queued, and W0 removes them.
    /// </summary>
    protected List<Reference> FilterChildren(IEnumerable<Reference> children, XElement element, NodeContext resolution)
    {
        var actualChildren = children.ToList();
        bool windowStyle = false;
        List<int> indicesToBeRemoved = new List<int>();

        int childIndex = actualChildren.Count - 1;
        while (childIndex >= 0)
        {
            var child = actualChildren[childIndex];

            if (child.Identifier.ResolvedItemType == ReferenceIdentifier.ItemTypeEnum.Menu)
            {
                ImsMenuStyle menuStyle = ResolveMenuStyle(element, resolution, child);

                if (menuStyle == ImsMenuStyle.Window && !windowStyle)
                {
                    windowStyle = true;
                }
                else if (menuStyle == ImsMenuStyle.Window)
                {
                    // A second Window menu leaves windowStyle set, so it also opens the run that
                    // precedes it in the list.
                    if (indicesToBeRemoved.Count != 0)
                    {
                        // Indices are queued in descending order, so removing them in that order
                        // keeps the later ones valid. They all lie above childIndex, so the
                        // backward walk is unaffected.
                        indicesToBeRemoved.ForEach(
                        delegate (int index)
                        {
                            actualChildren.RemoveAt(index);
                        });
                        indicesToBeRemoved.Clear();
                    }
                }
                else if (windowStyle)
                {
                    indicesToBeRemoved.Clear();
                    windowStyle = false;
                }
            }
            else if (child.Identifier.ResolvedItemType == ReferenceIdentifier.ItemTypeEnum.Variable)
            {
                if (windowStyle)
                {
                    indicesToBeRemoved.Add(childIndex);
                }
            }
            else if (windowStyle)
            {
                indicesToBeRemoved.Clear();
                windowStyle = false;
            }
            childIndex--;
        }

        return actualChildren;
    }

    /// <summary>
    /// The resolver is chosen from the local name of the element passed in, which in FilterChildren
    /// is the parent node, not the child's own element.
    /// </summary>
    protected ImsMenuStyle ResolveMenuStyle(XElement menuElement, NodeContext resolution, Reference ddItemReference)
    {
       return menuFactory
            .GetResolver(menuElement.Name.LocalName)
            .ResolveMenuStyle(
                menuElement,
                styleResolver.GetMenuStyle(resolution.UidNode, ddItemReference, resolution.CallContext),
                ddItemReference,
                resolution
                );
    }
}
