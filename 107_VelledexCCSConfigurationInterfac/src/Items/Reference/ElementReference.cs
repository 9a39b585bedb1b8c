/*
 * Extends the base reference with an unsigned index fixed at construction; the base constructor
 * still rejects a null identifier or item, while any index from zero to uint.MaxValue is accepted.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;

namespace Velledex.CCS.Configuration.Interfaces.Items.Reference
{
    public class ElementReference: Reference
    {
        #region [Properties]
        public uint Index
        {
            get => index;
            private set => index = value;
        }
        #endregion

        #region [Constructors]
        public ElementReference(DdItemReferenceIdentifier identifier, DdItem ddItem, uint index)
            : base(identifier, ddItem)
        {
            Index = index;
        }
        #endregion

        #region [Private fields]
        private uint index;
        #endregion
    }
}
