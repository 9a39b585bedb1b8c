namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    using Velledex.CCS.Common.Contexts;
    using Velledex.CCS.Common.Data;

    /// <summary>
    /// Class that stores the input data required to perform request to break lock of access controlled node delivery request
    /// </summary>
    public class BreakLockAccessControlSpecifier : ISystemIdSpecifier
    {
        /// <summary>
        /// Unlike the other specifiers, here the system ID is the required input and the call
        /// context is optional.
        /// </summary>
        private SystemId id;
        private CallContext context;

        /// <summary>
        /// Gets system id.
        /// </summary>
        public SystemId Id
        {
            get
            {
                return id;
            }

            private set
            {
                id = value;
            }
        }

        /// <summary>
        /// Gets context containing information related to user credentials.
        /// </summary>
        public CallContext CallContext
        {
            get
            {
                return context;
            }

            private set
            {
                context = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BreakLockAccessControlSpecifier"/> class
        /// </summary>
        /// <param name="systemId">Id of the system</param>
        /// <param name="context">Context containing information related to user credentials</param>
        public BreakLockAccessControlSpecifier(SystemId systemId, CallContext context)
        {
            // Only systemId is validated; context is stored as given, so CallContext may be null
            // and consumers must allow for that.
            if (systemId == null)
            {
                throw new System.ArgumentNullException("systemId", "System ID cannot be null.");
            }

            // The setters are private, so after this point neither value can change.
            this.Id = systemId;
            this.CallContext = context;
        }
    }
}
