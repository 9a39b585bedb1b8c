/*
 * Base for the reference kinds, pairing an identifier with the item it points to; both are
 * required and are set only by this constructor, so subclasses and callers can read them without
 * null checks.
 */
using System;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;

namespace Velledex.CCS.Configuration.Interfaces.Items.Reference
{
    public class Reference
    {
        #region [Properties]
        public DdItemReferenceIdentifier Identifier
        {
            get => identifier;
            private set => identifier = value;
        }
        
        public DdItem DdItem
        {
            get => ddItem;
            private set => ddItem = value;
        }
        #endregion

        #region [Constructors
        public Reference(DdItemReferenceIdentifier identifier, DdItem ddItem)
        {
            // Each derived constructor passes through here first, so these checks run before any
            // subclass field is assigned.
            if (identifier == null)
                throw new ArgumentNullException("identifier");
            if (ddItem == null)
                throw new ArgumentNullException("ddItem");

            Identifier = identifier;
            DdItem = ddItem;
        }
        #endregion

        #region [Private fields]
        private DdItemReferenceIdentifier identifier;
        private DdItem ddItem;
        #endregion
    }
}
