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
    ///     Provides the UID generation given a reference from a menu of style Table: a "Table" element with its
    ///     validity, label, help and visibility, then its items and the six edit/read/write action lists.
    ///     Written like the menu: a table is a menu shown as rows, and the parameters in it check their visibility
    ///     as in a menu.
    /// </summary>
    public class TableUidGenerator : ReferenceWriterBase, IElementWriter, IUiElementUpdater, IElementRefUpdater
    {
        private readonly ISubUidRules _subUidRules;
        private readonly IXmlReferenceWriter _referenceWriter;
        private readonly IKeywordApplier _keywordApplier;
        private readonly IUidAttributeWriter _uidAttributeWriter;
        private readonly IDictionary<AttributeNameEnum, string> _attributes = new Dictionary<AttributeNameEnum, string>
        {
            { AttributeNameEnum.Label, "Label" },
            { AttributeNameEnum.Help, "Help" },
            { AttributeNameEnum.Visibility, "Visibility" }
        };

        public TableUidGenerator(IDdElementWriterFactory elementWriterFactory, IStatusXmlFactory statusXmlFactory, ISubUidRules subUidRules, IReferenceStore uidContext, IXmlReferenceWriter referenceWriter, IProviderLookup providerLookup, IValidityRule validityRule, IDdItemTypeFilter itemTypeFilter, IReferenceValidator referenceValidator, IKeywordApplier keywordApplier, ILogger logger, IUidAttributeWriter uidAttributeWriter)
            : base(elementWriterFactory, statusXmlFactory, uidContext, providerLookup, validityRule, itemTypeFilter, referenceValidator, logger)
        {
            _subUidRules = subUidRules;
            _referenceWriter = referenceWriter;
            _keywordApplier = keywordApplier;
            _uidAttributeWriter = uidAttributeWriter;
        }

        /// <inheritdoc />
        public void WriteElement(XElement uidElement, XElement parentElement, Reference reference, NodeContext nodeContext, ref AttributeReadInfo readInfo)
        {
            XElement element = new XElement("Table");
            bool review = _referenceWriter.TryGetReference(uidElement, reference, ref element);
            AddAttributeElements(new Dictionary<AttributeNameEnum, string> { { AttributeNameEnum.Validity, "Validity" } }, nodeContext, reference, ref element, ref readInfo);
            ProcessElement(uidElement, _attributes, reference, nodeContext, readInfo, element);
            if (!IsValidityEnabled(element, reference.DdItem))
            {
                return;
            }

            if (_subUidRules.IsSubUid(UidType.Table))
            {
                AddReviewNodeId(reference, nodeContext, _attributes, review, ref element, ref readInfo);
                parentElement.Add(element);
            }
            else
            {
                parentElement.Add(element);
                WriteChildItems(reference, nodeContext, _attributes, AttributeKeyword.Items, review, nodeContext.UidNode is UidRequestNode, ref element, ref readInfo);
            }

            _uidAttributeWriter.AddBookmarkElement(element, GetType(), reference.DdItem.GetType(), reference.Identifier);
        }

        /// <inheritdoc />
        public XElement UpdateUiElement(XElement uidElement, XElement parentElement, Reference reference, NodeContext nodeContext, ref AttributeReadInfo readInfo)
        {
            XElement element = new XElement("Table");
            parentElement.Add(element);
            bool review = _referenceWriter.TryGetReference(uidElement, reference, ref element);
            AddAttributeElements(new Dictionary<AttributeNameEnum, string> { { AttributeNameEnum.Validity, "Validity" } }, nodeContext, reference, ref element, ref readInfo);
            WriteChildItems(reference, nodeContext, _attributes, AttributeKeyword.Items, review, nodeContext.UidNode is UidRequestNode, ref element, ref readInfo);
            _uidAttributeWriter.AddBookmarkElement(element, GetType(), reference.DdItem.GetType(), reference.Identifier);
            return element;
        }

        /// <inheritdoc />
        public void UpdateElementReference(IUidSourceNode sourceNode, XElement uidElement, Reference reference, NodeContext nodeContext, ref AttributeReadInfo readInfo)
        {
            XElement element = new XElement("Table");
            element.Add(new XElement("Review", false));
            AddAttributeElements(new Dictionary<AttributeNameEnum, string> { { AttributeNameEnum.Validity, "Validity" } }, nodeContext, reference, ref element, ref readInfo);
            if (!IsValidityEnabled(element, reference.DdItem))
            {
                return;
            }

            AddAttributeElements(_attributes, nodeContext, reference, ref element, ref readInfo);
            element.SetAttributeValue("NodeId", ((INode)sourceNode).NodeId.ToString());
            _uidAttributeWriter.AddBookmarkElement(element, GetType(), reference.DdItem.GetType(), reference.Identifier);
            uidElement.Add(element);
        }

        /// <inheritdoc />
        protected override void WriteChildItems(Reference reference, NodeContext nodeContext, IDictionary<AttributeNameEnum, string> attributes, AttributeKeyword keyword, bool review, bool isUidRequest, ref XElement element, ref AttributeReadInfo readInfo)
        {
            base.WriteChildItems(reference, nodeContext, attributes, keyword, review, isUidRequest, ref element, ref readInfo);
            foreach (var actions in new[] { AttributeKeyword.PreEditActions, AttributeKeyword.PostEditActions, AttributeKeyword.PreReadActions, AttributeKeyword.PostReadActions, AttributeKeyword.PreWriteActions, AttributeKeyword.PostWriteActions })
            {
                _keywordApplier.ApplyKeyword(element, element, reference, nodeContext, actions, ref readInfo);
            }
        }
    }
}
