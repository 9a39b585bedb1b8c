/*
 * Abstract base for client model objects. It holds an activity manager and a model context,
 * rejecting null for either, and builds call contexts from that model context for subclasses.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.InformationModel.Interfaces;

namespace Velledex.CCS.Client.Implementation
{
    public abstract class Model : IModel
    {
        protected readonly IActivityManager activityManager;

        public IModelContext ModelContext { get; private set; }

        protected Model(IActivityManager activityManager, IModelContext modelContext)
        {
            if (activityManager == null)
                throw new ArgumentNullException("activityManager");
            if (modelContext == null)
                throw new ArgumentNullException("modelContext", "modelContext cannot be null");

            ModelContext = modelContext;
            this.activityManager = activityManager;
        }

        /// <summary>
        /// Each call creates a new CallContext, reading the user context, language, maximum age and
        /// trace ids afresh from ModelContext. The maximum age is resolved at the moment of the
        /// call.
        /// </summary>
        protected CallContext CreateCallContext()
        {
            return new CallContext(ModelContext.UserContext, ModelContext.LanguageName, ModelContext.MaxAgeResolver.GetMaxAge(), ModelContext.GetTraceIds());
        }
    }
}
