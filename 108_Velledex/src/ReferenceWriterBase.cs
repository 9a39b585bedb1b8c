/*
 * Serves as a shared base for writers that turn configuration references into XML items. Each
 * helper first writes the requested attribute elements, then either stamps a NodeId or writes
 * child items. A NodeId is stamped by registering the reference in the shared reference store
 * under its access key and resolving that key on the current node. Child items are listed by a
 * relation, each is checked against the parent's DdItem type, and the validity and protocol
 * filters run next. Children that pass go to a writer from the factory, which appends them under
 * an "Items" element.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Xml.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;

public abstract class ReferenceWriterBase : XmlNodeGeneratorBase
{
    private readonly IReferenceStore _uidContext;
    private readonly IReferenceValidator _referenceValidator;
    protected readonly IDdElementWriterFactory writerFactory;
    protected readonly IStatusXmlFactory statusReporter;
    protected readonly IDdItemTypeFilter childTypeChecker;
    protected readonly ILogger logger;

    protected ReferenceWriterBase(IDdElementWriterFactory writerFactory, IStatusXmlFactory statusReporter, IReferenceStore uidContext, IProviderLookup providerLookup, IValidityRule validityRule, IDdItemTypeFilter childTypeChecker, IReferenceValidator referenceValidator, ILogger logger) : base(statusReporter, providerLookup, validityRule, logger, uidContext)
    {
        _uidContext = uidContext;
        _referenceValidator = referenceValidator;
        this.writerFactory = writerFactory;
        this.statusReporter = statusReporter;
        this.childTypeChecker = childTypeChecker;
        this.logger = logger;
    }

    /// <summary>
    /// Example: an access key of Flow in review mode is registered and resolved as Flow_review, so
    /// it gets its own reference, separate from plain Flow.
    /// </summary>
    protected void AddReviewNodeId(Reference reference, NodeContext nodeContext, IDictionary<AttributeNameEnum, string> attributes, bool reviewMode, ref XElement xItem, ref AttributeReadInfo attributeReadInfo)
    {
        StringBuilder sb;
        string attributeAccessKey;
        AccessKeyReference accessKeyReference;
        NodeId referenceNodeId;

        // Attribute elements are written before the NodeId is set.
        base.AddAttributeElements(attributes, nodeContext, reference, ref xItem, ref attributeReadInfo);

        sb = new StringBuilder();

        attributeAccessKey = ((IFilterableDdAttributeAccessIdentifier)reference.Identifier).GetAttributeAccessKeyWithoutIndexAsString();

        sb.Append(attributeAccessKey);

        if (reviewMode == true)
        {
            sb.Append("_review");
        }

        accessKeyReference = new AccessKeyReference(sb.ToString(), reference);
        // Registration must happen before GetReference, which resolves the same string.
        _uidContext.AddReference((INode)nodeContext.UidNode, accessKeyReference);

        referenceNodeId = ((INode)nodeContext.UidNode).GetReference(sb.ToString(), nodeContext.CallContext).Target.NodeId;

        // SetAttributeValue replaces any NodeId already present, where Add would throw on a
        // duplicate attribute.
        xItem.SetAttributeValue("NodeId", referenceNodeId.ToString());
    }

    /// <summary>
    /// Works like AddReviewNodeId but always uses the plain access key, with no suffix.
    /// </summary>
    protected void AddNodeIdAttribute(Reference reference, NodeContext nodeContext, IDictionary<AttributeNameEnum, string> attributes, ref XElement xItem, ref AttributeReadInfo attributeReadInfo)
    {
        string attributeAccessKey;
        AccessKeyReference accessKeyReference;
        NodeId referenceNodeId;

        base.AddAttributeElements(attributes, nodeContext, reference, ref xItem, ref attributeReadInfo);

        attributeAccessKey = ((IFilterableDdAttributeAccessIdentifier)reference.Identifier).GetAttributeAccessKeyWithoutIndexAsString();

        accessKeyReference = new AccessKeyReference(attributeAccessKey, reference);
        _uidContext.AddReference((INode)nodeContext.UidNode, accessKeyReference);

        referenceNodeId = ((INode)nodeContext.UidNode).GetReference(attributeAccessKey, nodeContext.CallContext).Target.NodeId;

        xItem.SetAttributeValue("NodeId", referenceNodeId.ToString());
    }

    protected virtual void WriteChildItems(Reference parentReference, NodeContext nodeContext, IDictionary<AttributeNameEnum, string> attributes, AttributeKeyword relation, bool checkValidity, bool hideActions, ref XElement xItem, ref AttributeReadInfo attributeReadInfo)
    {
        Status status;
        IEnumerable<Reference> references;
        XElement xItems;

        base.AddAttributeElements(attributes, nodeContext, parentReference, ref xItem, ref attributeReadInfo);

        // A failure to fetch children comes back as a status rather than an exception, and is
        // handled in the else branch below.
        status = ConfigurationSynchronousWrapper.TryGetChildren((IConfigurationNode)nodeContext.UidNode, nodeContext.CallContext, parentReference, relation, out references);

        // Created even if there are no children, so the Items element is always present
        xItems = new XElement("Items");
        xItem.Add(xItems);

        if (status.IsSuccessful == true)
        {
            // The relation request is recorded only when the children were fetched.
            attributeReadInfo.Add(new AttributeRequest(relation, parentReference.Identifier));

            // The using block disposes the enumerator even if a child writer throws.
            using (IEnumerator<Reference> iterator = references.GetEnumerator())
            {
                Reference childReference;

                while (iterator.MoveNext() == true)
                {
                    childReference = iterator.Current;

                    // Children are matched against the runtime type of the parent's DdItem.
                    if (childTypeChecker.IsMatchingDdItem(parentReference.DdItem.GetType(), childReference.DdItem) == true)
                    {
                        // Children that fail the validity or visibility filter are skipped without
                        // any status or log entry.
                        if ((IsValidityEnabled(childReference, checkValidity) == true) && (IsChildVisible(childReference, nodeContext, hideActions) == true))
                        {
                            // The child writer gets xItem as its parent and xItems as its
                            // container, so child output lands under Items, while checks such as
                            // the Menu or Table rule see the parent item.
                            writerFactory.GetDdElementWriter(childReference.DdItem).WriteElement(xItem, xItems, childReference, nodeContext, ref attributeReadInfo);
                        }
                    }
                    else
                    {
                        // Each unsupported child adds its own Advice status inside Items and an
                        // Error log entry, and the loop goes on to the next child.
                        Status unsupportedStatus = new Status(StatusCodes.InformationModelStatus.UnsupportedChildDdItem, StatusType.Advice, false);
                        statusReporter.AddStatus(xItems, "ElementStatus", unsupportedStatus);

                        LogEntry logEntry = new LogEntry(string.Format("Unsupported child DdItem {0} found for DdItem {1} ", childReference.DdItem.GetType(), parentReference.DdItem.GetType()), new List<string>() { "General", "Information Model" }, null, TraceEventType.Error);
                        logEntry.ExtendedProperties.Add("Node", nodeContext.UidNode);
                        logEntry.ExtendedProperties.Add("Status", unsupportedStatus);
                        logger.Log(logEntry);
                    }
                }
            }
        }
        else
        {
            // On failure, the status goes inside the empty Items element under "AttributeStatus".
            statusReporter.AddStatus(xItems, "AttributeStatus", status);
        }
    }

    /// <summary>
    /// With checkValidity false, every reference passes without calling the validator.
    /// </summary>
    protected bool IsValidityEnabled(Reference reference, bool checkValidity)
    {
        if (checkValidity == true)
        {
            return _referenceValidator.IsValidReference(reference);
        }

        return true;
    }

    /// <summary>
    /// Only Action items are hidden, and only when hideActions is set and the protocol is HART or
    /// Fieldbus; with any other protocol, actions stay visible.
    /// </summary>
    protected bool IsChildVisible(Reference reference, NodeContext nodeContext, bool hideActions)
    {
        if ((hideActions == true) && (reference.DdItem is Action))
        {
            if ((nodeContext.Protocol is HartProtocol) || (nodeContext.Protocol is FieldbusProtocol))
            {
                return false;
            }
        }

        return true;
    }
}
