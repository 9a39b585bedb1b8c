/*
 * Extends the base reference with a name set once in the constructor; unlike the block reference,
 * the name is not checked, so it may be null.
 */
using System;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;

namespace Velledex.CCS.Configuration.Interfaces.Items.Reference
{
    public class CollectionReference: Reference
    {
        #region [Properties]
        public String Name
        {
            get => name;
            private set => name = value;
        }
        #endregion

        #region [Constructors]
        public CollectionReference(DdItemReferenceIdentifier identifier, DdItem ddItem, String name)
            : base(identifier, ddItem)
        {
            // Stored as given, including null or empty.
            Name = name;
        }
        #endregion

        #region [Private fields]
        private String name;
        #endregion
    }
}
