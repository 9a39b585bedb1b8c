using System;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder 
{
    /// <summary>
    /// Class to store ParentRefId context 
    /// </summary>
    public class ParentRefIdContext 
    {
        /// <summary>
        /// True if it has ParentRefId
        /// </summary>
        public Boolean HasParaentRefId { get; private set; }

        /// <summary>
        /// The Parent DdItemReferenceIdentifier
        /// </summary>
        public DdItemReferenceIdentifier ParentRefId { get; private set; }

        /// <summary>
        /// Use this constructor when there is no parent; HasParaentRefId is then false and
        /// ParentRefId null.
        /// </summary>
        public ParentRefIdContext()
        {
            ParentRefId = null;
            HasParaentRefId = false;
        }

        public ParentRefIdContext(DdItemReferenceIdentifier parentRefId) 
        {
            // A null parent is rejected here, so HasParaentRefId being true always means
            // ParentRefId is non-null.
            if (parentRefId == null) 
            {
                throw new ArgumentNullException(nameof(parentRefId));
            }

            ParentRefId = parentRefId;
            HasParaentRefId = true;
        }
    }
}
