/*
 * Provides a HART action handler that passes all of its setup to the shared ActionHandler base
 * class. Its only member of its own, ExecuteVariableActionsOnAccess, runs nothing on a variable
 * read or write, leaves the value unchanged and always reports success.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.ConfigChangeCounterService;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.ExternalServices.Notification.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.CircularDependencyChecker;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.ActionHandler
{
    public class HartActionHandler : ActionHandler, IActionHandler
    {
        /// <summary>
        /// All fifteen arguments are forwarded unchanged, in the same order, to the base
        /// constructor.
        /// </summary>
        public HartActionHandler(ICircularDependencyChecker circularDependencyChecker, IEddService eddService,
            IView view, IWorkspaceDirector workspaceDirector, IDynamicVariableScheduler dynamicVariableScheduler,
            IDefaultValueResolver defaultValueResolver, IAttributeResolverLocator attributeResolverLocator,
            ICallContextManager callContextManager, IReferenceBuilderLocator referenceBuilderLocator, ILogger logger,
            INotificationService notificationService, IActionConfigureCallback unsolicitedUiCallback,
            object unsolicitedUiCallbackState, IActionModifier actionModifier,
            IConfigChangeCounterService configChangeCounterService) : base(circularDependencyChecker, eddService, view,
            workspaceDirector, dynamicVariableScheduler, defaultValueResolver, attributeResolverLocator,
            callContextManager, referenceBuilderLocator, logger, notificationService, unsolicitedUiCallback,
            unsolicitedUiCallbackState, actionModifier, configChangeCounterService)
        {
        }

        /// <summary>
        /// Ignores the context, read parameters, action type, workspace and identifier arguments.
        /// Never changes the value passed by reference.
        /// </summary>
        public bool ExecuteVariableActionsOnAccess(CallHandleContext context,
            IEnumerable<IdedValueItemReferenceIdentifier> readParameters, VariableActionType variableActionType,
            WorkspaceHandle workspaceHandle, IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier,
            ref object value,
            out List<KeyValuePair<IdedValueItemReferenceIdentifier, object>> valuesSavedByBuiltinSaveValues)
        {
            // The out list is set to a new empty list rather than null, so callers can enumerate
            // it without checking.
            valuesSavedByBuiltinSaveValues = new List<KeyValuePair<IdedValueItemReferenceIdentifier, object>>();
            // Returning true reports that the access may go ahead.
            return true;
        }
    }
}
