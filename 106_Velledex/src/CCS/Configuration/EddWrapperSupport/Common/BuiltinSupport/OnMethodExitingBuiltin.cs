/*
 * Handles the builtin that runs when a method exits. It chooses the workspace work according to
 * the changed-parameter action read from argument 1. For a parameter-change action, it runs the
 * workspace's exit handling and then its post-processing, and reports abort if exit handling
 * fails. For a repaint action, it starts writing linearized action data for the current system
 * view and then post-processes. For any other action, it post-processes only when the context is
 * not a value action of a parent method. In every branch, the workspace is looked up through the
 * director with the handle the action handler gives for the context, then cast to
 * IEddWrapperWorkspace.
 */
namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.BuiltinSupport
{
    using System;
    using System.Collections.Generic;
    using Velledex.CCS.Configuration.EddWrapper.Interop;
    using Velledex.CCS.Fdi.Core;

    /// <summary>
    /// Boiler plate implementation for on method exiting
    /// </summary>
    public class OnMethodExitingBuiltin : IBuiltinSupport
    {
        private readonly IWorkspaceDirector _workspaceDirector;
        private readonly IDataSource _dataSource;
        private readonly IActionHandler _actionHandler;

        public OnMethodExitingBuiltin(
            IWorkspaceDirector workspaceDirector,
            IDataSource dataSource,
            IActionHandler actionHandler)
        {
            // Null dependencies are rejected at construction, so Execute uses them without further
            // checks.
            _workspaceDirector = workspaceDirector ??
                                 throw new ArgumentNullException(nameof(workspaceDirector));
            _dataSource = dataSource ??
                          throw new ArgumentNullException(nameof(dataSource));
            _actionHandler = actionHandler ??
                         throw new ArgumentNullException(nameof(actionHandler));
        }


        public ConfigurationBuiltinArgumentReturnValues Execute(
            CallHandleContext context,
            IConfigurationBuiltinArgumentList argumentList)
        {
            // Success is the default; only a failed exit-handling status in the parameter-change
            // case turns it into abort.
            var result = ConfigurationBuiltinArgumentReturnValues.ReturnSuccess;

            argumentList.GetArgument(1,
                out var actionStateArg);
            // The variant is converted to int and cast to the enum; any value other than the two
            // handled members goes to the default branch.
            var changedParamActions =
                (WrapperChangedParamActionsEnumerations)Convert.ToInt32(((IConfigurationBuiltinVariantArgument)actionStateArg).GetVariant());

            switch (changedParamActions)
            {
                // At the end of method execute we dirty the workspace if necessary
                case WrapperChangedParamActionsEnumerations.BuiltinActionChangeParam:
                {
                    var aWorkSpace =
                        (IEddWrapperWorkspace)_workspaceDirector.GetWorkspace(
                            _actionHandler.GetWorkspaceHandle(context));
                    var undoRedoOperationsResult = aWorkSpace.OnMethodExitingBuiltin(true, context);
                    // A failed status only changes the returned code; it does not stop the
                    // post-processing that follows.
                    if (!undoRedoOperationsResult.Status.IsSuccessful)
                    {
                        result = ConfigurationBuiltinArgumentReturnValues.ReturnAbort;
                    }
                    // Runs whatever the status above was, so post-processing happens on both
                    // success and abort.
                    aWorkSpace.OnMethodExitingPostprocessBuiltin(context);
                }
                    break;
                case WrapperChangedParamActionsEnumerations.BuiltinActionRepaintDisplay:
                {
                    var workspace =
                        (IEddWrapperWorkspace)_workspaceDirector.GetWorkspace(
                            _actionHandler.GetWorkspaceHandle(context));
                    // The write results start as null and are filled by ref, but they are not
                    // inspected, so this branch always returns success.
                    List<WriteValueInfoResult> writeDataResults = null;
                    workspace.
                        SoftwareInstanceWriteLinearizedActionPostMethodBeginWriteDataAsync(_dataSource, context,
                            _workspaceDirector.View.SystemId, ref writeDataResults);
                        workspace.OnMethodExitingPostprocessBuiltin(context);
                    }
                    break;
                default:
                    // When the context is a value action of a parent method, post-processing is
                    // skipped and no workspace is looked up.
                    if (!_actionHandler.IsValueActionOfAParentMethod(context))
                    {
                        var workspace =
                            (IEddWrapperWorkspace)_workspaceDirector.GetWorkspace(
                                _actionHandler.GetWorkspaceHandle(context));
                        workspace.OnMethodExitingPostprocessBuiltin(context);
                    }
                    break;
            }
          
            return result;
        }
    }
}
