/*
 * Extends the base reference with an unsigned index and a description, both set once in the
 * constructor and readable only afterwards.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;

namespace Velledex.CCS.Configuration.Interfaces.Items.Reference
{
    public class EnumerationReference: Reference
    {
        #region [Properties]
        public uint Index
        {
            get => index;
            private set => index = value;
        }
        public string Description
        {
            get => description;
            private set => description = value;
        }
        #endregion

        #region [Constructors]
        public EnumerationReference(DdItemReferenceIdentifier identifier, DdItem ddItem, uint index, string description)
            : base(identifier, ddItem)
        {
            Index = index;
            // The description is stored without a null check, so callers reading it must allow for
            // null.
            Description = description;
        }
        #endregion

        #region [Private fields]
        private uint index;
        private string description;
        #endregion
    }
}
