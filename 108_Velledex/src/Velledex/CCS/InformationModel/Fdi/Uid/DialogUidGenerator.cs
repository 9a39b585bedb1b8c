/*
 * Builds the Dialog UI element for a dialog item. It has three entry points that share one
 * attribute dictionary and one bookmark step. WriteElement adds validity and returns early when it
 * is not enabled; otherwise it adds a review node id when dialogs are sub-UIDs, or attaches the
 * element and writes its Items children. UpdateUiElement always writes the children and skips both
 * the validity and the sub-UID checks. UpdateElementReference writes a reference form with Review
 * false and a NodeId. Child writing is overridden so that the six action lists are applied through
 * IKeywordApplier after the base children.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Framework.Common;

namespace Velledex.CCS.InformationModel.Fdi.Uid
{
    /// <summary>
    /// Writes a Dialog element with validity, label, help and visibility data plus its six edit,
    /// read and write action lists.
    /// </summary>
    public class DialogUidGenerator : ChildItemWriterBase, IElementWriter, IUiElementUpdater, IElementRefUpdater
    {
        private readonly ISubUidRules _subUidRules;

        private readonly IXmlReferenceWriter _referenceWriter;

        private readonly IKeywordApplier _keywordApplier;

        private readonly IUidAttributeWriter _uidAttributeWriter;

        /// <summary>
        /// Holds Label, Help and Visibility; the constructor fills it, and every path of this
        /// instance reads it.
        /// </summary>
        private readonly IDictionary<AttributeNameEnum, string> _dialogAttributeCollection = new Dictionary<AttributeNameEnum, string>();

        public DialogUidGenerator(IDdElementWriterFactory elementWriterFactory, IStatusXmlFactory statusXmlFactory, ISubUidRules subUidRules, IReferenceStore uidContext, IXmlReferenceWriter referenceWriter, IProviderLookup providerLookup, IValidityRule validityRule, IDdItemTypeFilter itemTypeFilter, IReferenceValidator referenceValidator, IKeywordApplier keywordApplier, ILogger logger, IUidAttributeWriter uidAttributeWriter, IMenuStyleResolverFactory menuStyleResolverFactory, IMenuStyleProvider menuStyleProvider)
            : base(elementWriterFactory, statusXmlFactory, uidContext, providerLookup, validityRule, itemTypeFilter, referenceValidator, logger, menuStyleResolverFactory, menuStyleProvider)
        {
            _referenceWriter = referenceWriter;
            _keywordApplier = keywordApplier;
            _subUidRules = subUidRules;
            _uidAttributeWriter = uidAttributeWriter;
            // Dictionary.Add throws on a duplicate key, so each attribute name is added exactly
            // once per instance.
            _dialogAttributeCollection.Add(AttributeNameEnum.Label, "Label");
            _dialogAttributeCollection.Add(AttributeNameEnum.Help, "Help");
            _dialogAttributeCollection.Add(AttributeNameEnum.Visibility, "Visibility");
        }

        public void WriteElement(XElement uidElement, XElement parentElement, Reference itemReference, NodeContext nodeContext, ref AttributeReadInfo readInfo)
        {
            XElement newElement = new XElement("Dialog");
            // newElement is passed by ref and may be replaced; the returned flag is passed on to
            // the review or child-writing step.
            bool newElementCreated = _referenceWriter.TryGetReference(uidElement, itemReference, ref newElement);
            AddAttributeElements(new Dictionary<AttributeNameEnum, string>
            {
                {
                    AttributeNameEnum.Validity,
                    "Validity"
                }
            }, nodeContext, itemReference, ref newElement, ref readInfo);
            // Unlike the collection writer, no other attributes are processed before this check,
            // so a disabled dialog gets only the validity data and is never attached.
            if (!IsValidityEnabled(newElement, itemReference.DdItem))
            {
                return;
            }
            // The sub-UID decision depends only on UidType.Dialog, not on the item, so all dialogs
            // of an instance take the same branch.
            if (_subUidRules.IsSubUid(UidType.Dialog))
            {
                // In the sub-UID case the element gets a review node id instead of children, and
                // it is attached only after that.
                AddReviewNodeId(itemReference, nodeContext, _dialogAttributeCollection, newElementCreated, ref newElement, ref readInfo);
                parentElement.Add(newElement);
            }
            else
            {
                // isRoot is true only when the context's UID node is a UidRequestNode; it is
                // passed to the base child writer.
                bool isRoot = nodeContext.UidNode is UidRequestNode;
                parentElement.Add(newElement);
                WriteChildItems(itemReference, nodeContext, _dialogAttributeCollection, AttributeKeyword.Items, newElementCreated, isRoot, ref newElement, ref readInfo);
            }
            ProcessItemAttribute(itemReference, ref newElement);
        }

        /// <summary>
        /// Builds and returns the Dialog element without checking validity or the sub-UID rules, so
        /// Items children and action lists are always written.
        /// </summary>
        public XElement UpdateUiElement(XElement uidElement, XElement parentElement, Reference itemReference, NodeContext nodeContext, ref AttributeReadInfo readInfo)
        {
            XElement xElement = new XElement("Dialog");
            // The element is attached to the parent before TryGetReference runs on it by ref.
            parentElement.Add(xElement);
            bool newElementCreated = _referenceWriter.TryGetReference(uidElement, itemReference, ref xElement);
            bool isRoot = nodeContext.UidNode is UidRequestNode;
            AddAttributeElements(new Dictionary<AttributeNameEnum, string>
            {
                {
                    AttributeNameEnum.Validity,
                    "Validity"
                }
            }, nodeContext, itemReference, ref xElement, ref readInfo);
            WriteChildItems(itemReference, nodeContext, _dialogAttributeCollection, AttributeKeyword.Items, newElementCreated, isRoot, ref xElement, ref readInfo);
            ProcessItemAttribute(itemReference, ref xElement);
            return xElement;
        }

        /// <summary>
        /// Writes the reference form: a Review false child, then validity. It stops early if
        /// validity is not enabled; otherwise it adds Label, Help, Visibility, a NodeId and a
        /// bookmark.
        /// </summary>
        public void UpdateElementReference(IUidSourceNode node, XElement uidElement, Reference itemReference, NodeContext nodeContext, ref AttributeReadInfo readInfo)
        {
            XElement newElement = new XElement("Dialog");
            newElement.Add(new XElement("Review", false));
            AddAttributeElements(new Dictionary<AttributeNameEnum, string>
            {
                {
                    AttributeNameEnum.Validity,
                    "Validity"
                }
            }, nodeContext, itemReference, ref newElement, ref readInfo);
            if (!IsValidityEnabled(newElement, itemReference.DdItem))
            {
                return;
            }
            AddAttributeElements(_dialogAttributeCollection, nodeContext, itemReference, ref newElement, ref readInfo);
            // The direct cast throws InvalidCastException if node does not implement INode.
            newElement.SetAttributeValue("NodeId", ((INode)node).NodeId.ToString());
            ProcessItemAttribute(itemReference, ref newElement);
            // Attaching comes last, so an early return leaves uidElement unchanged.
            uidElement.Add(newElement);
        }

        /// <summary>
        /// The action lists are applied after the base children, with newElement as both target and
        /// source, in this fixed order.
        /// </summary>
        protected override void WriteChildItems(Reference itemReference, NodeContext nodeContext, IDictionary<AttributeNameEnum, string> attributeCollection, AttributeKeyword expressionHandlingKeyword, bool newElementCreated, bool isRoot, ref XElement newElement, ref AttributeReadInfo readInfo)
        {
            base.WriteChildItems(itemReference, nodeContext, attributeCollection, expressionHandlingKeyword, newElementCreated, isRoot, ref newElement, ref readInfo);
            // readInfo is passed by ref, so any change made by one apply is seen by the next.
            _keywordApplier.ApplyKeyword(newElement, newElement, itemReference, nodeContext, AttributeKeyword.PreEditActions, ref readInfo);
            _keywordApplier.ApplyKeyword(newElement, newElement, itemReference, nodeContext, AttributeKeyword.PostEditActions, ref readInfo);
            _keywordApplier.ApplyKeyword(newElement, newElement, itemReference, nodeContext, AttributeKeyword.PreReadActions, ref readInfo);
            _keywordApplier.ApplyKeyword(newElement, newElement, itemReference, nodeContext, AttributeKeyword.PostReadActions, ref readInfo);
            _keywordApplier.ApplyKeyword(newElement, newElement, itemReference, nodeContext, AttributeKeyword.PreWriteActions, ref readInfo);
            _keywordApplier.ApplyKeyword(newElement, newElement, itemReference, nodeContext, AttributeKeyword.PostWriteActions, ref readInfo);
        }

        private void ProcessItemAttribute(Reference itemReference, ref XElement xElement)
        {
            // GetType() gives the runtime type, so a subclass of this writer produces bookmarks
            // under its own type.
            _uidAttributeWriter.AddBookmarkElement(xElement, GetType(), itemReference.DdItem.GetType(), itemReference.Identifier);
        }
    }
}
