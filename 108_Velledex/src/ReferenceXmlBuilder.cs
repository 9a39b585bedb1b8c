/*
 * Serializes one reference as a "Source" XML element under a given parent container. WriteElement
 * reads the Validity attribute first and returns without attaching anything when the base class
 * reports validity as disabled. Otherwise it adds the member elements and the required attributes,
 * attaches the element, and then SerializeChildren fills in MemberParameters, VerticalAxis and the
 * init, refresh and exit actions. The readInfo value is passed by ref through every step, and each
 * successful child lookup records an AttributeRequest in it. Writing of child items is handed to
 * the writer factory, the element updater and the keyword applier.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Xml.Linq;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using CommonStatus = Velledex.CCS.Common.Status.StatusCodes.CommonStatus;
using InformationModelStatus = Velledex.CCS.Common.Status.StatusCodes.InformationModelStatus;

/// <summary>
/// FDI Information Model - Source element serializer implementation.
/// </summary>
public class ReferenceXmlBuilder : XmlNodeGeneratorBase, IElementWriter
{
    /// <summary>
    /// Supplies the writer for each member child whose DD item passes the type filter.
    /// </summary>
    private readonly IDdElementWriterFactory myDdElementWriterFactory;
    /// <summary>
    /// Writes the first vertical axis reference into the VerticalAxis element.
    /// </summary>
    private readonly IElementUpdater myElementUpdater;
    /// <summary>
    /// Also passed to the base class; every status element this builder adds itself goes through
    /// it.
    /// </summary>
    private readonly IStatusXmlFactory myStatusXmlFactory;
    private readonly IKeywordApplier myKeywordApplier;
    private readonly ILogger myLogger;
    /// <summary>
    /// Decides which member DD items may appear inside a Source; the others become an ElementStatus
    /// and an error log entry instead.
    /// </summary>
    private readonly IDdItemTypeFilter myDdItemTypeFilter;

    /// <summary>
    /// Attributes written once the validity check passes; each key maps to the element name handed
    /// to AddAttributeElements. Validity is absent here because WriteElement reads it separately
    /// first.
    /// </summary>
    private readonly IDictionary<AttributeNameEnum, string> myRequiredAttributeList = new Dictionary<AttributeNameEnum, string>()
    {
        {AttributeNameEnum.Label, "Label"},
        {AttributeNameEnum.Help, "Help"},
        {AttributeNameEnum.Emphasis, "Emphasis"},
        {AttributeNameEnum.LineType, "LineType"},
        {AttributeNameEnum.LineColor, "LineColor"},
        {AttributeNameEnum.ItemId, "ItemId"},
        {AttributeNameEnum.Visibility, "Visibility"}
    };

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ReferenceXmlBuilder"/> class.
    /// </summary>
    /// <param name="ddElementWriterFactory">The factory of the child element writers.</param>
    /// <param name="providerLookup">The provider lookup.</param>
    /// <param name="elementUpdater">The element updater.</param>
    /// <param name="statusXmlFactory">The status element factory.</param>
    /// <param name="validityRuleForAttributeService">The validity rule for attribute service.</param>
    /// <param name="ddItemTypeFilter">The item type filter.</param>
    /// <param name="keywordApplier">The keyword applier.</param>
    /// <param name="logger">The logger.</param>
    /// <param name="uidContext">The uid context.</param>
    public ReferenceXmlBuilder(
        IDdElementWriterFactory ddElementWriterFactory,
        IProviderLookup providerLookup,
        IElementUpdater elementUpdater,
        IStatusXmlFactory statusXmlFactory,
        IValidityRule validityRuleForAttributeService,
        IDdItemTypeFilter ddItemTypeFilter,
        IKeywordApplier keywordApplier,
        ILogger logger,
        IReferenceStore uidContext) : base(
        statusXmlFactory,
        providerLookup,
        validityRuleForAttributeService,
        logger,
        uidContext)
    {
        myDdElementWriterFactory = ddElementWriterFactory;
        myElementUpdater = elementUpdater;
        myStatusXmlFactory = statusXmlFactory;
        myKeywordApplier = keywordApplier;
        myLogger = logger;
        myDdItemTypeFilter = ddItemTypeFilter;
    }

    #endregion Constructors

    #region Public & Override methods

    /// <inheritdoc/>
    public void WriteElement(XElement rootContainer, XElement grandParentContainer, Reference reference, NodeContext node,
        ref AttributeReadInfo readInfo)
    {
        XElement sourceContainerFdi = new XElement("Source");
        // Validity is read on its own first, so a disabled source triggers no further attribute
        // reads and leaves the parent container unchanged.
        this.AddAttributeElements(new Dictionary<AttributeNameEnum, string>() { { AttributeNameEnum.Validity, "Validity" } }, node, reference, ref sourceContainerFdi, ref readInfo);

        if (!this.IsValidityEnabled(sourceContainerFdi, reference.DdItem))
        {
            return;
        }

        MemberElementWriter.AddMemberElements(sourceContainerFdi, reference, myStatusXmlFactory);
        this.AddAttributeElements(myRequiredAttributeList, node, reference, ref sourceContainerFdi, ref readInfo);
        // The element is attached before its children are serialized; later additions to the same
        // instance still appear in the parent's tree.
        grandParentContainer.Add(sourceContainerFdi);
        this.SerializeChildren(reference, node, ref sourceContainerFdi, ref readInfo);
    }

    #endregion

    #region Private methods

    /// <summary>
    /// Serializes the member parameters, the vertical axis and the actions of the source.
    /// </summary>
    /// <param name="reference">The source reference.</param>
    /// <param name="context">The node context.</param>
    /// <param name="destinationElement">The source element.</param>
    /// <param name="readInfo">The attribute read information.</param>
    private void SerializeChildren(Reference reference, NodeContext context, ref XElement destinationElement, ref AttributeReadInfo readInfo)
    {
        // Looks up the Members children. MemberParameters is added whatever the outcome, so the
        // Source always contains it, holding either the child elements and statuses or the
        // lookup's failure status.
        Status childIdentifiersStatus = ConfigurationSynchronousWrapper.TryGetChildren((IConfigurationNode)context.UidNode, context.CallContext, reference, AttributeKeyword.Members, out IEnumerable<Reference> childReferences);
        XElement memberParametersItem = new XElement("MemberParameters");
        destinationElement.Add(memberParametersItem);

        if (childIdentifiersStatus.IsSuccessful)
        {
            // The Members read is recorded only when the lookup succeeded.
            readInfo.Add(new AttributeRequest(AttributeKeyword.Members, reference.Identifier));

            foreach (Reference childReference in childReferences)
            {
                // A matching child is written with the Source as root and MemberParameters as
                // parent. A non-matching child instead adds an ElementStatus carrying
                // UnsupportedDdItem to MemberParameters and logs an error naming both item types;
                // the loop then continues with the next child.
                if (myDdItemTypeFilter.IsMatchingDdItem(typeof(Source), childReference.DdItem))
                {
                    myDdElementWriterFactory.GetDdElementWriter(childReference.DdItem).WriteElement(destinationElement, memberParametersItem, childReference, context, ref readInfo);
                }
                else
                {
                    Status unsupportedStatus = new Status(InformationModelStatus.UnsupportedDdItem, StatusType.Default, false);
                    myStatusXmlFactory.AddStatus(memberParametersItem, "ElementStatus", unsupportedStatus);

                    LogEntry logEntry = new LogEntry(
                        string.Format("Unsupported child DdItem {0} found for DdItem {1} ", childReference.DdItem.GetType(), reference.DdItem.GetType()),
                        new List<string>() { "General", "Information Model" },
                        null,
                        TraceEventType.Error);
                    logEntry.ExtendedProperties.Add("Node", context.UidNode);
                    logEntry.ExtendedProperties.Add("Status", unsupportedStatus);
                    myLogger.Log(logEntry);
                }
            }
        }
        else
        {
            myStatusXmlFactory.AddStatus(memberParametersItem, "AttributeStatus", childIdentifiersStatus);
        }

        // The vertical axis is written after the members, followed by the init, refresh and exit
        // actions in that order, each applied with the Source element as both root and parent.
        this.SerializeVerticalAxis(reference, context, destinationElement, ref readInfo);
        myKeywordApplier.ApplyKeyword(destinationElement, destinationElement, reference, context, AttributeKeyword.InitActions, ref readInfo);
        myKeywordApplier.ApplyKeyword(destinationElement, destinationElement, reference, context, AttributeKeyword.RefreshActions, ref readInfo);
        myKeywordApplier.ApplyKeyword(destinationElement, destinationElement, reference, context, AttributeKeyword.ExitActions, ref readInfo);
    }

    /// <summary>
    /// Serializes the vertical axis of the source.
    /// </summary>
    /// <param name="reference">The source reference.</param>
    /// <param name="context">The node context.</param>
    /// <param name="destinationElement">The source element.</param>
    /// <param name="readInfo">The attribute read information.</param>
    private void SerializeVerticalAxis(Reference reference, NodeContext context, XElement destinationElement, ref AttributeReadInfo readInfo)
    {
        // As with Members, the VerticalAxis element is always added; a failed YAxis lookup puts
        // its status inside and stops there without recording a read.
        Status axisStatus = ConfigurationSynchronousWrapper.TryGetChildren((IConfigurationNode)context.UidNode, context.CallContext, reference, AttributeKeyword.YAxis, out IEnumerable<Reference> axisReferences);
        XElement verticalAxisItem = new XElement("VerticalAxis");
        destinationElement.Add(verticalAxisItem);

        if (!axisStatus.IsSuccessful)
        {
            myStatusXmlFactory.AddStatus(verticalAxisItem, "AttributeStatus", axisStatus);
            return;
        }

        readInfo.Add(new AttributeRequest(AttributeKeyword.YAxis, reference.Identifier));
        // Materialized once, so the emptiness check and First do not enumerate the sequence twice.
        List<Reference> axisReferenceList = axisReferences.ToList();

        // A successful lookup that returns no references still gets an explicit success
        // AttributeStatus, so the element is never left empty on this path.
        if (!axisReferenceList.Any())
        {
            axisStatus = new Status(CommonStatus.Success, StatusType.Default, false);
            myStatusXmlFactory.AddStatus(verticalAxisItem, "AttributeStatus", axisStatus);
            return;
        }

        // Only the first axis reference is written; for example, with two references returned, the
        // second is ignored.
        Reference axisReference = axisReferenceList.First();
        myElementUpdater.UpdateElement(destinationElement, verticalAxisItem, axisReference, context, ref readInfo);
    }

    #endregion
}
