using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;

namespace Velledex.CCS.Configuration.Common.ActionHandler
{
    /// <summary>
    /// Reported to the host when a method (or another notified action) ends; ParameterValues holds
    /// the parameters the action changed, and the config change counters read after it.
    /// </summary>
    public class ActionCompleteEvent : ConfigurationChangedEvent
    {
        public ActionCompleteEvent(CallContext context, IView view, string methodName, string completionStatus,
            IdedNonValueItemReferenceIdentifier methodReferenceIdentifier, AbortTypeEnum abortType, ActionTypeEnum actionType)
            : base(view, context)
        {
            MethodName = methodName;
            CompletionStatus = completionStatus;
            MethodReferenceIdentifier = methodReferenceIdentifier;
            AbortType = abortType;
            ActionType = actionType;
        }

        /// <summary>
        /// The symbol name of the method.
        /// </summary>
        public string MethodName { get; private set; }

        /// <summary>
        /// The method's completion status attribute, or empty when it could not be read.
        /// </summary>
        public string CompletionStatus { get; private set; }

        public IdedNonValueItemReferenceIdentifier MethodReferenceIdentifier { get; private set; }

        /// <summary>
        /// How the action ended (None when it ran to its end).
        /// </summary>
        public AbortTypeEnum AbortType { get; private set; }

        public ActionTypeEnum ActionType { get; private set; }
    }
}
