namespace Velledex.CCS.InformationModel.Interfaces.Specifiers
{
    using Velledex.CCS.Common.Actions;
    using Velledex.CCS.Common.Contexts;
    using Velledex.CCS.Common.Data;

    /// <summary>
    /// Class that stores the input data required to perform Abort Action delivery request. This is used by <c>ICommunication and IResourceManagementInfo</c> interfaces.
    /// </summary>
    public class AbortActionSpecifier : ISystemIdSpecifier
    {
        /// <summary>
        /// The constructor checks actionId and callContext but not systemId, so Id may be null on
        /// an instance while ActionId and CallContext never are.
        /// </summary>
        private SystemId systemId;
        private ActionId actionId;
        private CallContext context;

        /// <summary>
        /// Gets or sets ID of system in which the action is being performed.
        /// </summary>   
        public SystemId Id
        {
            get
            {
                return systemId;
            }

            // Private setters mean the system and context are fixed at construction, so checks
            // made in the constructor hold for the object's life.
            private set
            {
                systemId = value;
            }
        }

        /// <summary>
        /// Gets or sets ID of action to be invoked.
        /// </summary>    
        public ActionId ActionId
        {
            get
            {
                return actionId;
            }

            // ActionId has a public setter, so unlike the constructor this path accepts null; code
            // reading ActionId cannot assume the constructor's null check still holds.
            set
            {
                actionId = value;
            }
        }

        /// <summary>
        /// Gets call context containing information related to user credentials.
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

        /// <summary>Initializes a new instance of the <see cref="AbortActionSpecifier"/> class.</summary>
        /// <param name="actionId">ID of action to be invoked</param>
        /// <param name="callContext">Call context containing information related to user credentials.</param>
        /// <param name="systemId">ID of system in which the action is being performed.</param>
        public AbortActionSpecifier(ActionId actionId, CallContext callContext, SystemId systemId)
        {
            // Null checks run before any assignment, so a failed construction never leaves a
            // half-filled object.
            if (actionId == null)
            {
                throw new System.ArgumentNullException("actionId", "actionId cannot be null.");
            }

            if (callContext == null)
            {
                throw new System.ArgumentNullException("callContext", "CallContext is null");
            }

            this.ActionId = actionId;
            this.CallContext = callContext;
            // systemId is stored without a check; a null here passes straight through to consumers
            // of ISystemIdSpecifier.
            this.Id = systemId;
        }
    }
}
