using System.Collections.Generic;
using System.Xml.Linq;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Fdi.Interfaces;
using Velledex.CCS.InformationModel.Framework.Common;
using System.Diagnostics;
using Reference = Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference;

namespace Velledex.CCS.InformationModel.Fdi.Uid
{
    /// <summary>
    /// Add Generation of UIDs for Edit Display XML
    /// </summary>
    public class EditDisplayUidGenerator : XmlNodeGeneratorBase,
                                           IElementWriter,
                                           IUiElementUpdater,
                                           IElementRefUpdater
    {
        private readonly IReferenceStore m_uidContext;
        private readonly IDdElementWriterFactory m_ddElementWriterFactory;
        private readonly ISubUidRules m_subUidRules;
        private readonly IStatusXmlFactory m_statusXmlFactory;
        private readonly IKeywordApplier m_keywordApplier;
        private readonly IDdItemTypeFilter m_ddItemTypeFilter;
        private readonly ILogger m_logger;
        private readonly IUidAttributeWriter m_uidAttributeWriter;
        private readonly IDictionary<AttributeNameEnum, string> m_commonAttributes = new Dictionary<AttributeNameEnum, string>();

        /// <summary>
        /// Create the Edit Display Uid Generator
        /// </summary>
        /// <param name="ddElementWriterFactory">Factory that provides the element writers for child DD items</param>
        /// <param name="providerLookup">The provider lookup</param>
        /// <param name="subUidRules">The Sub Uid Rules to Use</param>
        /// <param name="uidContext">The UID context used to persist items</param>
        /// <param name="statusXmlFactory">Factory used to write statuses into XML elements</param>
        /// <param name="validityRule">Used to check if device matches supported service level for device.</param>
        /// <param name="ddItemTypeFilter">Filter used to check if a child DD item is supported</param>
        /// <param name="keywordApplier">Applies attribute keywords to elements</param>
        /// <param name="logger">Logger</param>
        /// <param name="uidAttributeWriter">Writes the UID attributes of an element</param>
        public EditDisplayUidGenerator(IDdElementWriterFactory ddElementWriterFactory, IProviderLookup providerLookup, ISubUidRules subUidRules, IReferenceStore uidContext, 
            IStatusXmlFactory statusXmlFactory, IValidityRule validityRule, IDdItemTypeFilter ddItemTypeFilter, IKeywordApplier keywordApplier, 
            ILogger logger, IUidAttributeWriter uidAttributeWriter)
            : base(statusXmlFactory, providerLookup, validityRule, logger, uidContext)
        {
            m_subUidRules = subUidRules;
            this.m_ddElementWriterFactory = ddElementWriterFactory;

            this.m_uidContext = uidContext;
            this.m_logger = logger;
            this.m_uidAttributeWriter = uidAttributeWriter;
            this.m_keywordApplier = keywordApplier;

            this.m_commonAttributes.Add(AttributeNameEnum.Label, "Label");
            this.m_commonAttributes.Add(AttributeNameEnum.Help, "Help");
            this.m_commonAttributes.Add(AttributeNameEnum.Visibility, "Visibility");

            this.m_statusXmlFactory = statusXmlFactory;
            this.m_ddItemTypeFilter = ddItemTypeFilter;
        }

        /// <summary>
        /// Writes the EditDisplay element for the passed in EditDisplay DD Item
        /// </summary>
        /// <param name="elementRef">The element in the parent node</param>
        /// <param name="uidRef">The element the EditDisplay element is added to</param>
        /// <param name="reference">The reference into the information model</param>
        /// <param name="nodeContext">The node context for the information model</param>
        /// <param name="attributeReadInfo">The attribute read info to add requests to</param>
        public void WriteElement(XElement elementRef, XElement uidRef, Reference       reference, NodeContext nodeContext, 
                                 ref AttributeReadInfo attributeReadInfo)
        {
            // Validity is written first on its own so the element can be checked before any other
            // attribute is read or any child is added.
            var xElement = new XElement("EditDisplay");

            AddAttributeElements(new Dictionary<AttributeNameEnum, string>
            {
                {AttributeNameEnum.Validity, "Validity"},
            }, nodeContext, reference, ref xElement, ref attributeReadInfo);

            // When the item is not valid, the element is never added to uidRef and nothing is
            // persisted, so an invalid edit display leaves no trace in the output.
            if (!IsValidityEnabled(xElement, reference.DdItem))
            {
                return;
            }

            AddAttributeElements(m_commonAttributes, nodeContext, reference, ref xElement, ref attributeReadInfo);
            // The element is attached before its children are written, so child writers and status
            // entries fill an element already in the tree.
            uidRef.Add(xElement);

            // As a sub UID the edit display gets only a node id and a persisted reference;
            // otherwise its display and edit item lists are written inline.
            if (m_subUidRules.IsSubUid(UidType.EditDisplay))
            {
                PopulateReferenceUid(reference, nodeContext, ref xElement);
            }
            else
            {
                PopulateItemList(reference, nodeContext,
                    ref xElement, ref attributeReadInfo);
            }

            // Runs in both branches, so every written edit display carries the UID attributes
            // whichever form it takes.
            PopulateReferenceUid(reference, ref xElement);
        }

        /// <summary>
        /// Creates a new Edit Display UID element. 
        /// </summary>
        /// <param name="xmlElement">Parent XML element.</param>
        /// <param name="uidRef">The element the EditDisplay element is added to.</param>
        /// <param name="reference">configuration reference</param>
        /// <param name="nodeContext">node context</param>
        /// <param name="attributeReadInfo">The attribute read info to add requests to</param>
        /// <returns>The generated XELement . </returns>
        public XElement UpdateUiElement(XElement xmlElement, XElement uidRef, Reference reference, NodeContext nodeContext, ref AttributeReadInfo attributeReadInfo)
        {
            // Unlike WriteElement, validity is not checked here, so the element and its item lists
            // are always written and returned.
            var editDisplayElement = new XElement("EditDisplay");

            AddAttributeElements(new Dictionary<AttributeNameEnum, string>
                    {
                        {AttributeNameEnum.Validity, "Validity"},
                    }, nodeContext, reference, ref editDisplayElement, ref attributeReadInfo);

            AddAttributeElements(m_commonAttributes, nodeContext, reference, ref editDisplayElement, ref attributeReadInfo);

            // Added before the item lists are populated, so the returned element is already part
            // of uidRef.
            uidRef.Add(editDisplayElement);                

            PopulateItemList(reference, nodeContext,
                ref editDisplayElement, ref attributeReadInfo);
            PopulateReferenceUid(reference, ref editDisplayElement);

            return editDisplayElement;
        }

        /// <summary>
        /// Writes the EditDisplay element with the node id of the source node
        /// </summary>
        /// <param name="sourceNode">The node whose node id is written</param>
        /// <param name="uidRef">The element the EditDisplay element is added to.</param>
        /// <param name="reference">configuration reference</param>
        /// <param name="nodeContext">node context</param>
        /// <param name="attributeReadInfo">The attribute read info to add requests to</param>
        public void UpdateElementReference(IUidSourceNode sourceNode, XElement uidRef, Reference reference, NodeContext nodeContext, ref AttributeReadInfo attributeReadInfo)
        {
            var editDisplayElement = new XElement("EditDisplay");

            AddAttributeElements(new Dictionary<AttributeNameEnum, string>
                    {
                        {AttributeNameEnum.Validity, "Validity"},
                    }, nodeContext, reference, ref editDisplayElement, ref attributeReadInfo);

            // An invalid item adds nothing to uidRef and writes no node id.
            if (!IsValidityEnabled(editDisplayElement, reference.DdItem))
            {
                return;
            }

            AddAttributeElements(m_commonAttributes, nodeContext, reference, ref editDisplayElement, ref attributeReadInfo);

            // The node id comes from the passed source node, not from a reference looked up on the
            // UID node.
            editDisplayElement.SetAttributeValue("NodeId", ((INode)sourceNode).NodeId.ToString());
            PopulateReferenceUid(reference, ref editDisplayElement);

            // Added last, so uidRef only ever receives a complete element.
            uidRef.Add(editDisplayElement);
        }
        /// <summary>
        /// Populate the "DisplayItems" Element and "EditItems" Element.
        /// </summary>
        /// <param name="reference">The reference item.</param>
        /// <param name="nodeContext">The node context.</param>
        /// <param name="uidRef">The uid ref.</param>
        /// <param name="attributeReadInfo">The attribute read info to add requests to</param>
        private void PopulateItemList(Reference reference, NodeContext nodeContext, 
            ref XElement uidRef, ref AttributeReadInfo attributeReadInfo)
        {
            // The two arrays are paired by index: entry 0 is DisplayItems with its keyword, entry
            // 1 is EditItems with its keyword; both must keep the same length and order.
            var itemListNames = new[] { "DisplayItems", "EditItems" };
            var attributeKeywords = new AttributeKeyword[] { AttributeKeyword.DisplayItems, AttributeKeyword.EditItems };
            for (var index = 0; index < itemListNames.Length; index++)
            {
                IEnumerable<Reference> attributes;
                var localStatus = ConfigurationSynchronousWrapper.TryGetChildren((IConfigurationNode)nodeContext.UidNode, nodeContext.CallContext,
                        reference, attributeKeywords[index], out attributes);

                var itemList = new XElement(itemListNames[index]);
                // The list element is added even when the lookup fails, so the output always has
                // both lists and a failure shows as a status inside the list.
                uidRef.Add(itemList);

                if (!localStatus.IsSuccessful)
                {
                    m_statusXmlFactory.AddStatus(itemList, "AttributeStatus", localStatus);
                    // A failed lookup adds no attribute read request and skips that list's
                    // children, but the other list is still tried.
                    continue;
                }

                // The read request is recorded only after the children were found.
                attributeReadInfo.Add(new AttributeRequest(attributeKeywords[index], reference.Identifier));
                foreach (var subReferenceItem in attributes)
                {
                    // Unsupported children are skipped with an error status and a log entry; the
                    // remaining children are still written.
                    if (!m_ddItemTypeFilter.IsMatchingDdItem(typeof(EditDisplay), subReferenceItem.DdItem))
                    {
                        var childDdTypeStatus = new Status(StatusCodes.InformationModelStatus.DdItemTypeNotSupported, StatusType.Error, false);
                        m_statusXmlFactory.AddStatus(itemList, "ElementStatus", childDdTypeStatus);

                        var logEntry = new LogEntry(string.Format("Unsupported child DdItem {0} found for DdItem {1} ",subReferenceItem.DdItem.GetType(),reference.DdItem.GetType()), new List<string> { "General", "Information Model" }, null, TraceEventType.Error);
                        logEntry.ExtendedProperties.Add("Node", nodeContext.UidNode);
                        logEntry.ExtendedProperties.Add("Status", childDdTypeStatus);
                        m_logger.Log(logEntry);

                        continue;
                    }

                    // Child writers get this edit display as their parent element and the item
                    // list as the element to add to.
                    m_ddElementWriterFactory.GetDdElementWriter(subReferenceItem.DdItem).WriteElement(uidRef, itemList, subReferenceItem, nodeContext, ref attributeReadInfo);
                }
            }

            // Pre and post edit actions are applied after both lists, and also when one or both
            // lookups failed.
            m_keywordApplier.ApplyKeyword(uidRef, uidRef, reference,
                nodeContext, AttributeKeyword.PreEditActions, ref attributeReadInfo);

            m_keywordApplier.ApplyKeyword(uidRef, uidRef, reference,
                nodeContext, AttributeKeyword.PostEditActions, ref attributeReadInfo);
        }

        /// <summary>
        /// Populates the reference uid.
        /// </summary>
        /// <param name="uidRef">The uid ref.</param>
        /// <param name="reference"></param> 
        /// <param name="nodeContext">The node context.</param>
        private void PopulateReferenceUid(Reference reference, NodeContext nodeContext, ref XElement uidRef)
        {
            // The access key is taken without its index, so indexed forms of the same item share
            // one key.
            var attributeAccessKey = ((IFilterableDdAttributeAccessIdentifier)reference.Identifier).GetAttributeAccessKeyWithoutIndexAsString();
            var identifier = new AccessKeyReference(attributeAccessKey, reference);

            // The item is registered for persistence before the reference is read back from the
            // UID node by the same key.
            m_uidContext.AddReference((INode)nodeContext.UidNode, identifier);

            var nodeId = ((INode)nodeContext.UidNode).GetReference(attributeAccessKey,
                nodeContext.CallContext).Target.NodeId;
            uidRef.SetAttributeValue("NodeId", nodeId.ToString());
        }

        /// <summary>
        /// Populates the reference uid overload
        /// </summary>
        /// <param name="reference">The reference item.</param>
        /// <param name="uidRef">The XML element the UID attributes are written to.</param>
        private void PopulateReferenceUid(Reference reference, ref XElement uidRef)
        {
            // The UID attributes are built from this generator's type, the DD item type and the
            // reference identifier.
            this.m_uidAttributeWriter.AddBookmarkElement(uidRef, GetType(), reference.DdItem.GetType(), reference.Identifier);
         }
    }
}
