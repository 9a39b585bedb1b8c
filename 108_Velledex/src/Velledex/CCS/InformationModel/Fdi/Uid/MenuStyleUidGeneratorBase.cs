/*
 * Writes the UID XML for a menu-style element through three entry points: WriteElement for first
 * generation, UpdateUiElement to rebuild it under a parent, and UpdateElementReference to point at
 * an existing node. Each one starts a fresh element named by the style and reads its validity
 * first; WriteElement and UpdateElementReference stop when validity is off. Items pass through the
 * overridable WriteItems, and the WriteChildItems override always appends the six action lists
 * after them, so a subclass changes only which items appear.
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
    ///     The UID generation shared by the menu styles Table and Window: an element of the style's name with its
    ///     validity, then (label, help, visibility) either its node id (a sub-UID) or its items, the six
    ///     edit/read/write action lists after the items, and its bookmark.
    /// </summary>
    public abstract class MenuStyleUidGeneratorBase : ReferenceWriterBase, IElementWriter, IUiElementUpdater, IElementRefUpdater
    {
        /// <summary>
        /// Name of every element this generator creates, supplied by the subclass.
        /// </summary>
        private readonly string _elementName;
        /// <summary>
        /// Passed to _subUidRules to decide whether WriteElement writes a node id or the items.
        /// </summary>
        private readonly UidType _uidType;
        private readonly ISubUidRules _subUidRules;
        private readonly IXmlReferenceWriter _referenceWriter;
        private readonly IKeywordApplier _keywordApplier;
        private readonly IUidAttributeWriter _uidAttributeWriter;

        /// <summary>Label, help and visibility, read after the validity.</summary>
        protected readonly IDictionary<AttributeNameEnum, string> displayAttributes = new Dictionary<AttributeNameEnum, string>
        {
            { AttributeNameEnum.Label, "Label" },
            { AttributeNameEnum.Help, "Help" },
            { AttributeNameEnum.Visibility, "Visibility" }
        };

        /// <summary>
        /// Eight services go to ReferenceWriterBase; the element name, the UID type and four
        /// services are kept here for the sub-UID choice, reference lookup, action keywords and
        /// bookmarks.
        /// </summary>
        protected MenuStyleUidGeneratorBase(string elementName, UidType uidType, IDdElementWriterFactory elementWriterFactory, IStatusXmlFactory statusXmlFactory, ISubUidRules subUidRules, IReferenceStore uidContext, IXmlReferenceWriter referenceWriter, IProviderLookup providerLookup, IValidityRule validityRule, IDdItemTypeFilter itemTypeFilter, IReferenceValidator referenceValidator, IKeywordApplier keywordApplier, ILogger logger, IUidAttributeWriter uidAttributeWriter)
            : base(elementWriterFactory, statusXmlFactory, uidContext, providerLookup, validityRule, itemTypeFilter, referenceValidator, logger)
        {
            _elementName = elementName;
            _uidType = uidType;
            _subUidRules = subUidRules;
            _referenceWriter = referenceWriter;
            _keywordApplier = keywordApplier;
            _uidAttributeWriter = uidAttributeWriter;
        }

        /// <inheritdoc />
        public void WriteElement(XElement uidElement, XElement parentElement, Reference reference, NodeContext nodeContext, ref AttributeReadInfo readInfo)
        {
            XElement element = new XElement(_elementName);
            // The reference writer can swap in another element through ref, and it returns the
            // review flag that is later passed to node id or item writing.
            bool review = _referenceWriter.TryGetReference(uidElement, reference, ref element);
            // Validity is read on its own, before the display attributes, because its value
            // decides whether anything else is written.
            AddAttributeElements(new Dictionary<AttributeNameEnum, string> { { AttributeNameEnum.Validity, "Validity" } }, nodeContext, reference, ref element, ref readInfo);
            WriteAttributesBeforeValidityCheck(uidElement, reference, nodeContext, readInfo, element);
            // An element with validity off is never attached to the parent, so the element and its
            // bookmark are both dropped.
            if (!IsValidityEnabled(element, reference.DdItem))
            {
                return;
            }

            // A sub-UID element gets label, help, visibility and a node id instead of its items,
            // and is attached only after these are written.
            if (_subUidRules.IsSubUid(_uidType))
            {
                AddReviewNodeId(reference, nodeContext, displayAttributes, review, ref element, ref readInfo);
                parentElement.Add(element);
            }
            else
            {
                // On this path the element is attached before its items and action lists are
                // written into it; a UidRequestNode in nodeContext.UidNode sets the request flag.
                parentElement.Add(element);
                WriteChildItems(reference, nodeContext, displayAttributes, AttributeKeyword.Items, review, nodeContext.UidNode is UidRequestNode, ref element, ref readInfo);
            }

            // The bookmark comes after the items or node id, built from this generator's type, the
            // DD item's type and the reference identifier.
            _uidAttributeWriter.AddBookmarkElement(element, GetType(), reference.DdItem.GetType(), reference.Identifier);
        }

        /// <inheritdoc />
        public XElement UpdateUiElement(XElement uidElement, XElement parentElement, Reference reference, NodeContext nodeContext, ref AttributeReadInfo readInfo)
        {
            // Rebuilds the element with no validity check and no sub-UID branch, so items and
            // action lists are always written, and returns the element to the caller.
            XElement element = new XElement(_elementName);
            parentElement.Add(element);
            bool review = _referenceWriter.TryGetReference(uidElement, reference, ref element);
            AddAttributeElements(new Dictionary<AttributeNameEnum, string> { { AttributeNameEnum.Validity, "Validity" } }, nodeContext, reference, ref element, ref readInfo);
            WriteChildItems(reference, nodeContext, displayAttributes, AttributeKeyword.Items, review, nodeContext.UidNode is UidRequestNode, ref element, ref readInfo);
            _uidAttributeWriter.AddBookmarkElement(element, GetType(), reference.DdItem.GetType(), reference.Identifier);
            return element;
        }

        /// <inheritdoc />
        public void UpdateElementReference(IUidSourceNode sourceNode, XElement uidElement, Reference reference, NodeContext nodeContext, ref AttributeReadInfo readInfo)
        {
            // Builds an element for a node that already exists: it never passes through the
            // reference writer, and Review is fixed at false.
            XElement element = new XElement(_elementName);
            element.Add(new XElement("Review", false));
            AddAttributeElements(new Dictionary<AttributeNameEnum, string> { { AttributeNameEnum.Validity, "Validity" } }, nodeContext, reference, ref element, ref readInfo);
            // With validity off, the method returns before anything is added to uidElement.
            if (!IsValidityEnabled(element, reference.DdItem))
            {
                return;
            }

            // No items or action lists are written here; the display attributes and the source
            // node's id take their place.
            AddAttributeElements(displayAttributes, nodeContext, reference, ref element, ref readInfo);
            element.SetAttributeValue("NodeId", ((INode)sourceNode).NodeId.ToString());
            _uidAttributeWriter.AddBookmarkElement(element, GetType(), reference.DdItem.GetType(), reference.Identifier);
            // The result goes directly under uidElement, not under a separate parent.
            uidElement.Add(element);
        }

        /// <summary>
        ///     What WriteElement reads between the validity and its check; nothing unless the style says.
        /// </summary>
        protected virtual void WriteAttributesBeforeValidityCheck(XElement uidElement, Reference reference, NodeContext nodeContext, AttributeReadInfo readInfo, XElement element)
        {
        }

        /// <summary>
        ///     The items of the element; ReferenceWriterBase's unless the style filters them otherwise.
        /// </summary>
        protected virtual void WriteItems(Reference reference, NodeContext nodeContext, IDictionary<AttributeNameEnum, string> attributes, AttributeKeyword keyword, bool review, bool isUidRequest, ref XElement element, ref AttributeReadInfo readInfo)
        {
            // Calls ReferenceWriterBase's WriteChildItems directly; calling the override below
            // would route back into WriteItems without end.
            base.WriteChildItems(reference, nodeContext, attributes, keyword, review, isUidRequest, ref element, ref readInfo);
        }

        /// <inheritdoc />
        protected override void WriteChildItems(Reference reference, NodeContext nodeContext, IDictionary<AttributeNameEnum, string> attributes, AttributeKeyword keyword, bool review, bool isUidRequest, ref XElement element, ref AttributeReadInfo readInfo)
        {
            // Items come first, then the six action lists in this fixed order; ApplyKeyword
            // receives the same element in both element positions.
            WriteItems(reference, nodeContext, attributes, keyword, review, isUidRequest, ref element, ref readInfo);
            foreach (var actions in new[] { AttributeKeyword.PreEditActions, AttributeKeyword.PostEditActions, AttributeKeyword.PreReadActions, AttributeKeyword.PostReadActions, AttributeKeyword.PreWriteActions, AttributeKeyword.PostWriteActions })
            {
                _keywordApplier.ApplyKeyword(element, element, reference, nodeContext, actions, ref readInfo);
            }
        }
    }
}
