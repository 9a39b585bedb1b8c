using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.BrowseFiltering;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Fdi.References;
using Velledex.CCS.InformationModel.Framework.Common;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;

namespace Velledex.CCS.InformationModel.Fdi.Uid
{
    /// <summary>
    /// Generates UIDs for Graph XML
    /// </summary>
    public class GraphUidGenerator : XmlNodeGeneratorBase, IElementWriter, IElementRefUpdater
    {
        private readonly IReferenceStore m_uidContext;
        private readonly IStatusXmlFactory m_statusXmlFactory;
        private readonly IUidAttributeWriter m_uidAttributeWriter;
        

        /// <summary>
        /// Create the Graph Uid Generator
        /// </summary>
        /// <param name="uidContext">The UID context used to persist items</param>
        /// <param name="providerLookup">The provider lookup</param>
        /// <param name="statusXmlFactory">Factory used to write statuses into XML elements</param>
        /// <param name="logger">Logger</param>
        /// <param name="validityRule">Used to check if device matches supported service level for device.</param>
        /// <param name="uidAttributeWriter">Writes the UID attributes of an element</param>
        public GraphUidGenerator(IReferenceStore uidContext, IProviderLookup providerLookup, IStatusXmlFactory statusXmlFactory, 
            ILogger logger, IValidityRule validityRule, IUidAttributeWriter uidAttributeWriter)
            : base(statusXmlFactory, providerLookup, validityRule, logger, uidContext)
        {
            m_uidContext = uidContext;
            this.m_statusXmlFactory = statusXmlFactory;
            m_uidAttributeWriter = uidAttributeWriter;
        }

        /// <summary>
        /// Writes the Graph element.
        /// </summary>
        /// <param name="elementRef">The element relating to the parents XML element.</param>
        /// <param name="uidRef">The element the Graph element is added to.</param>
        /// <param name="reference">The configuration reference containing the graph ddItem.</param>
        /// <param name="nodeContext">The node context.</param>
        /// <param name="attributeReadInfo">The attribute read info to add requests to</param>
        public void WriteElement(XElement elementRef, XElement uidRef, Reference reference, NodeContext nodeContext, ref AttributeReadInfo attributeReadInfo)
        {
            try
            {
                var graphElement = new XElement("Graph");

                // Validity is read before anything else so the element can be checked before
                // further work.
                AddAttributeElements(new Dictionary<AttributeNameEnum, string>
                {
                    {AttributeNameEnum.Validity, "Validity"}
                }, nodeContext, reference, ref graphElement, ref attributeReadInfo);

                // The Validity attribute is passed under the name "Visibility" to the parent
                // element.
                ProcessElement(elementRef, new Dictionary<AttributeNameEnum, string>
                {
                    {AttributeNameEnum.Validity, "Visibility"}
                }, reference, nodeContext, attributeReadInfo, graphElement);

                // An invalid graph is never added to uidRef and no sub reference is inserted or
                // persisted.
                if (!IsValidityEnabled(graphElement, reference.DdItem))
                {
                    return;
                }

                AddAttributeElements(new Dictionary<AttributeNameEnum, string>
                {
                    {AttributeNameEnum.Help, "Help"},
                    {AttributeNameEnum.Label, "Label"},
                    {AttributeNameEnum.Visibility, "Visibility"}
                }, nodeContext, reference, ref graphElement, ref attributeReadInfo);

                // The access key is taken without its index, so indexed forms of the same graph
                // share one reference key.
                var subReferenceIdentifier = ((IFilterableDdAttributeAccessIdentifier)reference.Identifier).GetAttributeAccessKeyWithoutIndexAsString();
                var subReferences = PopulateSubReferences(reference, nodeContext, subReferenceIdentifier);

                // The node id is that of the target of the reference just inserted on the UID
                // node.
                graphElement.Add(new XAttribute("NodeId", subReferences.Target.NodeId));
                m_uidAttributeWriter.AddBookmarkElement(graphElement, GetType(), reference.DdItem.GetType(), reference.Identifier);
                // Added last, so a failure in any earlier step leaves no partial Graph element in
                // uidRef.
                uidRef.Add(graphElement);
            }
            catch (Exception e)
            {
                // Any failure becomes an ElementStatus on uidRef instead of propagating: a
                // StatusException keeps its own status, any other exception is reported as
                // ReferenceNotFound.
                var statusException = e as StatusException;
                if (statusException == null)
                {
                    var status = new Status(StatusCodes.InformationModelStatus.ReferenceNotFound,
                        StatusType.Error, false);
                    m_statusXmlFactory.AddStatus(uidRef, "ElementStatus", status);
                    return;
                }
                m_statusXmlFactory.AddStatus(uidRef, "ElementStatus", statusException.Status);
            }
        }

        /// <summary>
        /// Populates the sub references of the graph.
        /// </summary>
        /// <param name="reference">The reference.</param>
        /// <param name="nodeContext">The node context.</param>
        /// <param name="subReferenceIdentifier">The sub reference identifier.</param>
        /// <returns>The inserted sub reference.</returns>
        private IReference PopulateSubReferences(Reference reference, NodeContext nodeContext,
            string subReferenceIdentifier)
        {
            // The inserted reference targets a graph node linked by a private has-component
            // reference.
            var referenceType = new NodeType(typeof(GraphType), typeof(GraphNode), typeof(HasComponentPrivate));

            var referenceInfo = ConfigurationReferenceProviderUtility.BuildReferenceInfo(reference, ((IConfigurationNode)nodeContext.UidNode).ConfigurationManager,
                ((IConfigurationNode)nodeContext.UidNode).AccessControlNode, subReferenceIdentifier, referenceType, ((IConfigurationNode)nodeContext.UidNode).WorkspaceHandle);

            var identifier = new GraphReferenceCandidate(subReferenceIdentifier,
                reference, ((IConfigurationNode)nodeContext.UidNode).WorkspaceHandle);

            // The candidate is registered for persistence before the reference is inserted, so it
            // is registered even if the insert then throws.
            m_uidContext.AddReference((INode)nodeContext.UidNode, identifier);


            return ((INode)nodeContext.UidNode).InsertReference(referenceInfo);
        }

        /// <summary>
        /// Writes the Graph element into the passed in uid ref element.
        /// </summary>
        /// <param name="sourceNode">The source node</param>
        /// <param name="uidRef">The element the Graph element is added to</param>
        /// <param name="reference">The configuration reference containing the graph ddItem</param>
        /// <param name="nodeContext">The node context to use</param>
        /// <param name="attributeReadInfo">The attribute read info to add requests to</param>
        public void UpdateElementReference(IUidSourceNode sourceNode, XElement uidRef, Reference reference, NodeContext nodeContext, ref AttributeReadInfo attributeReadInfo)
        {
            // The same element serves as parent and target, and the source node is not used; the
            // Graph element is written exactly as by WriteElement.
            WriteElement(uidRef, uidRef, reference, nodeContext, ref attributeReadInfo);
        }
    }
}
