using System.Xml.Linq;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;

namespace Velledex.CCS.InformationModel.Fdi.Uid
{
    /// <summary>
    ///     Provides the UID generation given a reference from a menu of style Table: a "Table" element with its
    ///     validity, label, help and visibility, then its items and the six edit/read/write action lists.
    ///     Written like the menu: a table is a menu shown as rows, and the parameters in it check their visibility
    ///     as in a menu.
    /// </summary>
    public class TableUidGenerator : MenuStyleUidGeneratorBase
    {
        public TableUidGenerator(IDdElementWriterFactory elementWriterFactory, IStatusXmlFactory statusXmlFactory, ISubUidRules subUidRules, IReferenceStore uidContext, IXmlReferenceWriter referenceWriter, IProviderLookup providerLookup, IValidityRule validityRule, IDdItemTypeFilter itemTypeFilter, IReferenceValidator referenceValidator, IKeywordApplier keywordApplier, ILogger logger, IUidAttributeWriter uidAttributeWriter)
            : base("Table", UidType.Table, elementWriterFactory, statusXmlFactory, subUidRules, uidContext, referenceWriter, providerLookup, validityRule, itemTypeFilter, referenceValidator, keywordApplier, logger, uidAttributeWriter)
        {
        }

        /// <summary>
        ///     As the menu: ProcessElement (label, help and visibility before the validity check, inside a Menu or Table).
        /// </summary>
        protected override void WriteAttributesBeforeValidityCheck(XElement uidElement, Reference reference, NodeContext nodeContext, AttributeReadInfo readInfo, XElement element)
        {
            ProcessElement(uidElement, displayAttributes, reference, nodeContext, readInfo, element);
        }
    }
}
