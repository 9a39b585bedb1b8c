/*
 * Window style of the menu-style generator: the base class writes the element, validity, bookmark
 * and action lists, and only item writing is handed to a nested ChildItemWriterBase. Because
 * WriteItems is overridden, both WriteElement's item path and UpdateUiElement choose items in the
 * dialog way.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

namespace Velledex.CCS.InformationModel.Fdi.Uid
{
    /// <summary>
    ///     Provides the UID generation given a reference from a menu of style Window: a "Window" element with its
    ///     validity, then (label, help, visibility) its items filtered like a dialog's (ChildItemWriterBase) and the
    ///     six edit/read/write action lists. Written like the dialog, which takes the same services.
    /// </summary>
    public class WindowUidGenerator : MenuStyleUidGeneratorBase
    {
        private readonly DialogItemWriter _items;

        /// <summary>
        /// Fixes the element name to "Window" and the UID type to UidType.Window; the last two
        /// services reach only the nested writer.
        /// </summary>
        public WindowUidGenerator(IDdElementWriterFactory elementWriterFactory, IStatusXmlFactory statusXmlFactory, ISubUidRules subUidRules, IReferenceStore uidContext, IXmlReferenceWriter referenceWriter, IProviderLookup providerLookup, IValidityRule validityRule, IDdItemTypeFilter itemTypeFilter, IReferenceValidator referenceValidator, IKeywordApplier keywordApplier, ILogger logger, IUidAttributeWriter uidAttributeWriter, IMenuStyleResolverFactory menuStyleResolverFactory, IMenuStyleProvider menuStyleProvider)
            : base("Window", UidType.Window, elementWriterFactory, statusXmlFactory, subUidRules, uidContext, referenceWriter, providerLookup, validityRule, itemTypeFilter, referenceValidator, keywordApplier, logger, uidAttributeWriter)
        {
            // Built once from the generator's own service instances and reused for every element.
            _items = new DialogItemWriter(elementWriterFactory, statusXmlFactory, uidContext, providerLookup, validityRule, itemTypeFilter, referenceValidator, logger, menuStyleResolverFactory, menuStyleProvider);
        }

        /// <inheritdoc />
        protected override void WriteItems(Reference reference, NodeContext nodeContext, IDictionary<AttributeNameEnum, string> attributes, AttributeKeyword keyword, bool review, bool isUidRequest, ref XElement element, ref AttributeReadInfo readInfo)
        {
            // Replaces only the items; the base WriteChildItems still appends the six action lists
            // after this returns.
            _items.Write(reference, nodeContext, attributes, keyword, review, isUidRequest, ref element, ref readInfo);
        }

        /// <summary>
        ///     The dialog's items (ChildItemWriterBase) over this generator's services.
        /// </summary>
        private sealed class DialogItemWriter : ChildItemWriterBase
        {
            /// <summary>
            /// The nested writer only reaches ChildItemWriterBase's protected WriteChildItems, and
            /// it gets no sub-UID rules, reference writer, keyword applier or bookmark writer, so
            /// those steps stay with the generator.
            /// </summary>
            public DialogItemWriter(IDdElementWriterFactory elementWriterFactory, IStatusXmlFactory statusXmlFactory, IReferenceStore uidContext, IProviderLookup providerLookup, IValidityRule validityRule, IDdItemTypeFilter itemTypeFilter, IReferenceValidator referenceValidator, ILogger logger, IMenuStyleResolverFactory menuStyleResolverFactory, IMenuStyleProvider menuStyleProvider)
                : base(elementWriterFactory, statusXmlFactory, uidContext, providerLookup, validityRule, itemTypeFilter, referenceValidator, logger, menuStyleResolverFactory, menuStyleProvider)
            {
            }

            /// <summary>
            /// Public entry that passes every argument through unchanged, including the ref element
            /// and read info.
            /// </summary>
            public void Write(Reference reference, NodeContext nodeContext, IDictionary<AttributeNameEnum, string> attributes, AttributeKeyword keyword, bool review, bool isUidRequest, ref XElement element, ref AttributeReadInfo readInfo)
            {
                WriteChildItems(reference, nodeContext, attributes, keyword, review, isUidRequest, ref element, ref readInfo);
            }
        }
    }
}
