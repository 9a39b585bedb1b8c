/*
 * Builds "Chart" XML elements for a chart reference and attaches them to a section container the
 * caller supplies, through three entry points. Each path creates a new Chart element, writes its
 * Validity attribute first, then adds chart attributes, and ends by adding a bookmark element
 * through the UID attribute writer. WriteElement and UpdateElementReference drop the element when
 * validity is not enabled, while UpdateUiElement always attaches it. ProcessChart reads the
 * chart's members and passes each supported member to the writer the factory picks for its DdItem,
 * writing into the chart's Sources child.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Diagnostics;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using Velledex.CCS.InformationModel.Interfaces;

namespace Velledex.CCS.InformationModel.Fdi.Uid
{
    public class ChartUidGenerator : XmlNodeGeneratorBase, IElementWriter, IUiElementUpdater, IElementRefUpdater
    {
        /// <summary>
        /// Full attribute set for a chart, mapping each enum key to its element name; filled once
        /// in the constructor and used by every path except the sub-UID branch of WriteElement.
        /// </summary>
        private readonly IDictionary<AttributeNameEnum, string> attributes = new Dictionary<AttributeNameEnum, string>();
        private readonly ISubUidRules subUidRules;
        private readonly IDdElementWriterFactory ddElementWriterFactory;
        private readonly IStatusXmlFactory statusXmlFactory;
        private readonly IDdItemTypeFilter ddItemTypeFilter;
        private readonly ILogger logger;
        private readonly IUidAttributeWriter uidAttributeWriter;

        public ChartUidGenerator(IDdElementWriterFactory ddElementWriterFactory, IProviderLookup providerLookup, ISubUidRules subUidRules, IReferenceStore uidContext, IStatusXmlFactory statusXmlFactory, IValidityRule validityRule, IDdItemTypeFilter ddItemTypeFilter, ILogger logger, IUidAttributeWriter uidAttributeWriter) :
            base(statusXmlFactory, providerLookup, validityRule, logger, uidContext)
        {
            this.subUidRules = subUidRules;
            this.ddElementWriterFactory = ddElementWriterFactory;
            this.statusXmlFactory = statusXmlFactory;
            this.ddItemTypeFilter = ddItemTypeFilter;
            this.logger = logger;
            this.uidAttributeWriter = uidAttributeWriter;

            // Eight entries; Dictionary.Add would throw if the same key were added twice.
            this.attributes.Add(AttributeNameEnum.Label, "Label");
            this.attributes.Add(AttributeNameEnum.Help, "Help");
            this.attributes.Add(AttributeNameEnum.Height, "Height");
            this.attributes.Add(AttributeNameEnum.Width, "Width");
            this.attributes.Add(AttributeNameEnum.ChartType, "ChartType");
            this.attributes.Add(AttributeNameEnum.Length, "Length");
            this.attributes.Add(AttributeNameEnum.CycleTime, "CycleTime");
            this.attributes.Add(AttributeNameEnum.Visibility, "Visibility");
        }


        public void WriteElement(XElement collectionUID, XElement compositeUidSectionContainerForCurrentSection, Reference reference, NodeContext nodeContext, ref AttributeReadInfo attributeReadInfo)
        {
            XElement uidContainerForChart = new XElement("Chart");
            // Validity is written before anything else because IsValidityEnabled below reads it
            // from this element.
            this.AddAttributeElements(new Dictionary<AttributeNameEnum, string>()
            {
                {AttributeNameEnum.Validity, "Validity"}
            },
                nodeContext, reference, ref uidContainerForChart, ref attributeReadInfo);
            // Runs before the validity check, so the base class handles the collection element
            // even for a chart that is then dropped.
            this.ProcessElement(collectionUID, this.attributes, reference, nodeContext, attributeReadInfo, uidContainerForChart);

            // When validity is not enabled, the chart is never attached to the section container
            // and no bookmark is written.
            if (!this.IsValidityEnabled(uidContainerForChart, reference.DdItem))
            {
                return;
            }

            // A sub-UID chart carries only Help, Label, ChartType and Visibility plus a NodeId,
            // and its members are not walked.
            if (this.subUidRules.IsSubUid(UidType.Chart))
            {
                this.AddAttributeElements(new Dictionary<AttributeNameEnum, string>()
                {
                    {AttributeNameEnum.Help, "Help"},
                    {AttributeNameEnum.Label, "Label"},
                    {AttributeNameEnum.ChartType, "ChartType"},
                    {AttributeNameEnum.Visibility, "Visibility"}
                },
                    nodeContext, reference, ref uidContainerForChart, ref attributeReadInfo);
                this.AddNodeIdAttribute(reference, nodeContext, ref uidContainerForChart);
                // In this branch the element is attached only after its attributes and NodeId are
                // written.
                compositeUidSectionContainerForCurrentSection.Add(uidContainerForChart);
            }
            else
            {
                // Here the element is attached before its attributes and members are written, so
                // it is already in the section while member writers run.
                compositeUidSectionContainerForCurrentSection.Add(uidContainerForChart);

                this.AddAttributeElements(this.attributes, nodeContext, reference, ref uidContainerForChart, ref attributeReadInfo);
                this.ProcessChart(reference, nodeContext, ref uidContainerForChart, ref attributeReadInfo);
            }

            // Reached by both branches, so every chart kept after the validity check gets a
            // bookmark.
            this.DeSerialzeAttribute(reference, ref uidContainerForChart);
        }

        /// <summary>
        /// Unlike WriteElement there is no validity check: the chart is attached to sectionDiv at
        /// once, filled with the full attribute set and its members, and the same instance is
        /// returned.
        /// </summary>
        public XElement UpdateUiElement(XElement parameterRelationInstanceDiv, XElement sectionDiv, Reference reference, NodeContext nodeContext, ref AttributeReadInfo attributeReadInfo)
        {
            XElement uidContainerForChart = new XElement("Chart");
            sectionDiv.Add(uidContainerForChart);
            this.AddAttributeElements(new Dictionary<AttributeNameEnum, string>()
            {
                {AttributeNameEnum.Validity, "Validity"}
            },
                nodeContext, reference, ref uidContainerForChart, ref attributeReadInfo);

            this.AddAttributeElements(this.attributes, nodeContext, reference, ref uidContainerForChart, ref attributeReadInfo);
            this.ProcessChart(reference, nodeContext, ref uidContainerForChart, ref attributeReadInfo);
            this.DeSerialzeAttribute(reference, ref uidContainerForChart);
            return uidContainerForChart;
        }

        /// <summary>
        /// Builds a chart with the full attribute set but does not walk its members; the node id
        /// comes from the given source node, not from the reference.
        /// </summary>
        public void UpdateElementReference(IUidSourceNode uidSourceNode, XElement uidContainerForCurrentSection, Reference reference, NodeContext nodeContext, ref AttributeReadInfo attributeReadInfo)
        {
            var chartUidContainer = new XElement("Chart");
            this.AddAttributeElements(new Dictionary<AttributeNameEnum, string>() { { AttributeNameEnum.Validity, "Validity" } },
                nodeContext, reference, ref chartUidContainer, ref attributeReadInfo);

            // A chart whose validity is not enabled is not added to the container at all.
            if (!this.IsValidityEnabled(chartUidContainer, reference.DdItem))
            {
                return;
            }

            this.AddAttributeElements(this.attributes, nodeContext, reference, ref chartUidContainer, ref attributeReadInfo);
            // uidSourceNode must also implement INode, or this cast throws InvalidCastException.
            chartUidContainer.SetAttributeValue("NodeId", ((INode)uidSourceNode).NodeId.ToString());
            this.DeSerialzeAttribute(reference, ref chartUidContainer);

            // Attached last, after the bookmark, so the container only ever receives a complete
            // chart.
            uidContainerForCurrentSection.Add(chartUidContainer);
        }

        /// <summary>
        /// Reads the Members children of the reference and writes each one under a Sources child of
        /// the chart.
        /// </summary>
        private void ProcessChart(Reference reference, NodeContext nodeContext, ref XElement chartUID, ref AttributeReadInfo attributeReadInfo)
        {
            IEnumerable<Reference> memberReferences;
            Status status =
                ConfigurationSynchronousWrapper.TryGetChildren((IConfigurationNode)nodeContext.UidNode,
                    nodeContext.CallContext, reference, AttributeKeyword.Members, out memberReferences);
            // Sources is added whether or not the read succeeds, so failure statuses have a place;
            // an empty member list leaves it empty.
            var sources = new XElement("Sources");
            chartUID.Add(sources);
            if (status.IsSuccessful)
            {
                // The Members read is recorded in attributeReadInfo only when it succeeded.
                attributeReadInfo.Add(new AttributeRequest(AttributeKeyword.Members, reference.Identifier));
                foreach (Reference memberReference in memberReferences)
                {
                    // Only members whose DdItem the filter accepts for a Chart are written; others
                    // are reported instead.
                    if (!(this.ddItemTypeFilter.IsMatchingDdItem(typeof(Chart), memberReference.DdItem)))
                    {
                        // The unsupported member gets an error ElementStatus inside Sources and an
                        // error log entry carrying the node and status.
                        Status elementStatus = new Status(StatusCodes.InformationModelStatus.UnsupportedDdItem, StatusType.Error, false);
                        this.statusXmlFactory.AddStatus(sources, "ElementStatus", elementStatus);
                        LogEntry logEntry = new LogEntry(string.Format("Unsupported child DdItem {0} found for DdItem {1} ",
                                memberReference.DdItem.GetType(), reference.DdItem.GetType()), new string[] {"General", "Information Model"},
                            null, System.Diagnostics.TraceEventType.Error);
                        logEntry.ExtendedProperties.Add("Node", nodeContext.UidNode);
                        logEntry.ExtendedProperties.Add("Status", elementStatus);
                        this.logger.Log(logEntry);
                        // Skipping the member lets the remaining members still be written.
                        continue;
                    }
                    // The chart acts as the collection element and Sources as the container, and
                    // the same attributeReadInfo is passed on so member reads are added to it.
                    this.ddElementWriterFactory.GetDdElementWriter(memberReference.DdItem).WriteElement(chartUID, sources, memberReference, nodeContext, ref attributeReadInfo);
                }
            }
            else
            {
                // On a failed read the status is written as AttributeStatus and no members are
                // processed.
                this.statusXmlFactory.AddStatus(sources, "AttributeStatus", status);
            }
        }

        /// <summary>
        /// Bookmark is keyed by this generator's runtime type, the DdItem's runtime type and the
        /// reference identifier.
        /// </summary>
        private void DeSerialzeAttribute(Reference reference, ref XElement sectionDiv)
        {
            this.uidAttributeWriter.AddBookmarkElement(sectionDiv, this.GetType(), reference.DdItem.GetType(), reference.Identifier);
        }
    }
}
