/*
 * Builds a "Page" XML element for a page reference and attaches it to a parent element, through
 * three entry points. The steps match the menu generator: the reference writer may replace the
 * element and set review mode, Validity is written first, and then the page becomes either a
 * node-id reference under sub-UID rules for pages or a full expansion of child items plus six
 * action lists. UpdateElementReference instead builds a non-review reference from an existing
 * node. A bookmark naming the generator type, the item type and the identifier is added on each
 * path that passes validity.
 */
#region

using System.Collections.Generic;
using System.Xml.Linq;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi.Nodes;
using Velledex.CCS.InformationModel.Framework.Common;

#endregion

namespace Velledex.CCS.InformationModel.Fdi.Uid
{
    /// <summary>
    ///     Provides the UID generation given a reference from a page.
    /// </summary>
    public class PageUidGenerator : ReferenceWriterBase, IElementWriter, IUiElementUpdater, IElementRefUpdater
    {
        /// <summary>
        /// Read only in WriteElement, with UidType.Page.
        /// </summary>
        private readonly ISubUidRules _subUidRules;
        /// <summary>
        /// TryGetReference may replace the element through its ref parameter, and its result
        /// becomes reviewMode.
        /// </summary>
        private readonly IXmlReferenceWriter _referenceWriter;
        /// <summary>
        /// Used only in the WriteChildItems override.
        /// </summary>
        private readonly IKeywordApplier _keywordApplier;
        private readonly IUidAttributeWriter _uidAttributeWriter;
        /// <summary>
        /// Filled with Label, Help and Visibility in the constructor. It is shared by the
        /// attribute, review and child-item steps of every call.
        /// </summary>
        private readonly IDictionary<AttributeNameEnum, string> _attributesToFormat = new Dictionary<AttributeNameEnum, string>();

        /// <summary>
        ///     <inheritdoc />
        /// </summary>
        public PageUidGenerator(IDdElementWriterFactory writerFactory, IStatusXmlFactory statusReporter, ISubUidRules subUidRules, IReferenceStore uidContext, IXmlReferenceWriter referenceWriter, IProviderLookup providerLookup, IValidityRule validityRule, IDdItemTypeFilter childTypeChecker, IReferenceValidator referenceValidator, IKeywordApplier keywordApplier, ILogger logger, IUidAttributeWriter uidAttributeWriter) : base(writerFactory, statusReporter, uidContext, providerLookup, validityRule, childTypeChecker, referenceValidator, logger)
        {
            _subUidRules = subUidRules;
            _referenceWriter = referenceWriter;
            _keywordApplier = keywordApplier;

            _uidAttributeWriter = uidAttributeWriter;
            _attributesToFormat.Add(AttributeNameEnum.Label, "Label");
            _attributesToFormat.Add(AttributeNameEnum.Help, "Help");
            // Validity stays out of the map because each entry point writes it separately, first,
            // so it can be checked.
            _attributesToFormat.Add(AttributeNameEnum.Visibility, "Visibility");
        }

        /// <summary>
        ///     <inheritdoc />
        /// </summary>
        public void WriteElement(XElement source, XElement parent, Reference reference, NodeContext context, ref AttributeReadInfo readInfo)
        {
            // Later steps take xElement by ref and may leave a different instance in it.
            XElement xElement = new XElement("Page");
            bool reviewMode = _referenceWriter.TryGetReference(source, reference, ref xElement);
            AddAttributeElements(new Dictionary<AttributeNameEnum, string>() { { AttributeNameEnum.Validity, "Validity" } }, context, reference, ref xElement, ref readInfo);
            // Unlike the menu generator, no ProcessElement step runs before this check, so an
            // invalid page is dropped after only the reference lookup and the Validity attribute.
            if (!IsValidityEnabled(xElement, reference.DdItem))
            {
                return;
            }

            // The choice depends only on the sub-UID rules for UidType.Page. Child items are not
            // expanded in this branch.
            if (_subUidRules.IsSubUid(UidType.Page))
            {
                // In sub-UID mode the page is written as a reference by node id. It is added after
                // AddReviewNodeId, so the parent gets the instance that call leaves in
                // xElement.
                AddReviewNodeId(reference, context, _attributesToFormat, reviewMode, ref xElement, ref readInfo);
                parent.Add(xElement);
            }
            else
            {
                // True only for a UidRequestNode. A null UidNode gives false.
                bool isUidRequest = context.UidNode is UidRequestNode;
                // The page is attached to the parent before WriteChildItems runs.
                parent.Add(xElement);
                WriteChildItems(reference, context, _attributesToFormat, AttributeKeyword.Items, reviewMode, isUidRequest, ref xElement, ref readInfo);
            }

            // Added on both branches, after the page has been attached.
            AddBookmark(reference, ref xElement);
        }

        /// <summary>
        ///     <inheritdoc />
        /// </summary>
        public XElement UpdateUiElement(XElement source, XElement parent, Reference reference, NodeContext context, ref AttributeReadInfo readInfo)
        {
            // This path has no validity check. The page is always attached to the parent and
            // returned.
            XElement xElement = new XElement("Page");
            parent.Add(xElement);
            bool reviewMode = _referenceWriter.TryGetReference(source, reference, ref xElement);
            bool isUidRequest = context.UidNode is UidRequestNode;
            AddAttributeElements(new Dictionary<AttributeNameEnum, string>() { { AttributeNameEnum.Validity, "Validity" } }, context,reference, ref xElement, ref readInfo);
            // Child items are always expanded here, whatever the sub-UID rules say for pages.
            WriteChildItems(reference, context, _attributesToFormat, AttributeKeyword.Items, reviewMode,
                isUidRequest, ref xElement, ref readInfo);
            AddBookmark(reference, ref xElement);
            return xElement;
        }

        /// <summary>
        ///     <inheritdoc />
        /// </summary>
        public void UpdateElementReference(IUidSourceNode menunode, XElement parent, Reference reference, NodeContext context, ref AttributeReadInfo readInfo)
        {
            // No source element is read, so review mode comes from no lookup, and Review is
            // written as false.
            XElement xElement = new XElement("Page");

            xElement.Add(new XElement("Review", false));
            AddAttributeElements(new Dictionary<AttributeNameEnum, string> { { AttributeNameEnum.Validity, "Validity" } }, context,reference, ref xElement, ref readInfo);
            // An invalid page returns before anything is attached.
            if (!IsValidityEnabled(xElement, reference.DdItem))
            {
                return;
            }

            // Label, Help and Visibility are written directly, not through AddReviewNodeId.
            AddAttributeElements(_attributesToFormat, context, reference, ref xElement, ref readInfo);
            // A menunode that does not implement INode makes the cast throw InvalidCastException.
            xElement.SetAttributeValue("NodeId", ((INode)menunode).NodeId.ToString());
            AddBookmark(reference, ref xElement);
            // The element is attached only after its bookmark is in place.
            parent.Add(xElement);
        }

        /// <summary>
        /// <inheritdoc/>
        /// </summary>
        protected override void WriteChildItems(Reference reference, NodeContext context, IDictionary<AttributeNameEnum,string> formattedAttributes, AttributeKeyword keyword, bool reviewMode, bool isUidRequest, ref XElement xElement, ref AttributeReadInfo readInfo)
        {
            // Reached from WriteElement and UpdateUiElement with AttributeKeyword.Items.
            base.WriteChildItems(reference, context, formattedAttributes, keyword, reviewMode, isUidRequest, ref xElement, ref readInfo);

            // The six action lists are applied after the base items, using the page element as both
            // source and target.
            _keywordApplier.ApplyKeyword(xElement, xElement, reference, context, AttributeKeyword.PreEditActions, ref readInfo);
            // The order is edit, then read, then write, with pre before post in each pair.
            _keywordApplier.ApplyKeyword(xElement, xElement, reference, context, AttributeKeyword.PostEditActions, ref readInfo);
            _keywordApplier.ApplyKeyword(xElement, xElement, reference, context, AttributeKeyword.PreReadActions, ref readInfo);
            _keywordApplier.ApplyKeyword(xElement, xElement, reference, context, AttributeKeyword.PostReadActions, ref readInfo);
            _keywordApplier.ApplyKeyword(xElement, xElement, reference, context, AttributeKeyword.PreWriteActions, ref readInfo);
            _keywordApplier.ApplyKeyword(xElement, xElement, reference, context, AttributeKeyword.PostWriteActions, ref readInfo);
        }

        private void AddBookmark(Reference reference, ref XElement xElement)
        {
            // Records the runtime generator type, the concrete DdItem type and the reference
            // identifier. A null DdItem throws NullReferenceException here.
            _uidAttributeWriter.AddBookmarkElement(xElement, GetType(), reference.DdItem.GetType(), reference.Identifier);
        }
    }
}
