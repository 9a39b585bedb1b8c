using System;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    /// <summary>
    /// Used to specify information for deleting access control list
    /// </summary>
    public class DeleteAccessControlSpecifier:ISystemIdSpecifier
    {
        /// <summary>
        /// Call Retained (Client Session) Context
        /// </summary>
        public CallContext CallContext { get; private set; }
        
        /// <summary>
        /// System ID
        /// </summary>
        public SystemId Id { get; private set; }
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="systemId">System ID</param>
        /// <param name="context">Call Retained (Client Session) Context</param>
        public DeleteAccessControlSpecifier(SystemId systemId, CallContext context)
        {
            
            // Unlike the other specifiers the system ID is required here, but the failure is an
            // ArgumentException with no parameter name rather than ArgumentNullException.
            if (systemId == null)
            {
                throw new ArgumentException(string.Format("System ID is null"));
            }
                Id = systemId;
            // The context is stored without a null check, so CallContext may be null.
            CallContext = context;
        }
    }
}
