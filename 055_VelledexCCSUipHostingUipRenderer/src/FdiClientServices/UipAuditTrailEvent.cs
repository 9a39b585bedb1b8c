/*
 * Carries one audit message together with the SystemId of the device or connection it concerns, as
 * a NotificationEvent built from a call context. Both values are set once in the constructor and
 * exposed read-only, so an instance does not change after it is created.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;

namespace Velledex.CCS.UipHosting.UipRenderer.FdiClientServices
{
    public class UipAuditTrailEvent : NotificationEvent
    {
        #region Private Members
        private readonly SystemId _systemId;
        private readonly string _eventMessage;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="systemId">The ID of the device or connection that is used by the Audit trail.</param>
        /// <param name="callContext">The call context.</param>
        /// <param name="eventMessage">The message to be audited.</param>
        public UipAuditTrailEvent(SystemId systemId, CallContext callContext, string eventMessage)
            : base(callContext)
        {
            // Neither argument is checked; null values are stored and later returned exactly as
            // given.
            _systemId = systemId;
            _eventMessage = eventMessage;
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// The ID of the device or connection that is used by the Audit trail.
        /// </summary>
        public SystemId SystemId
        {
            get { return _systemId; }
        }

        /// <summary>
        /// The message to be audited.
        /// </summary>
        public string EventMessage
        {
            get { return _eventMessage; }
        }
        #endregion
    }
}
