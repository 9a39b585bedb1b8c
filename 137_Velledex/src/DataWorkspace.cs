using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.CircularDependencyChecker;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// Specialization of Workspace with handling for upload
/// </summary>
public class DataWorkspace : TransferConfigWorkspace, IUploadWorkspace
{

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="DataWorkspace"/> class.
    /// </summary>
    /// <param name="publicDataSource">The public data source.</param>
    /// <param name="privateDataSource">The private data source.</param>
    /// <param name="eddServer">The EDD server.</param>
    /// <param name="workspaceViewer">The workspace viewer.</param>
    /// <param name="defaultValueResolver">The default value resolver.</param>
    /// <param name="logger">The logger.</param>
    /// <param name="settings">The settings.</param>
    /// <param name="workspaceStorage">The workspace storage.</param>
    /// <param name="identifiers">The identifiers.</param>
    /// <param name="callContextManager">The call context manager.</param>
    /// <param name="circularDependencyChecker">Used to detect any circular dependencies (infinite loops) within variable's execution.</param>
    /// <param name="actionHandler">The action handler.</param>
    public DataWorkspace(IDataSource publicDataSource, IDataSource privateDataSource, IEddService eddServer,
        IView workspaceViewer, IDefaultValueResolver defaultValueResolver, ILogger logger,
        IConfigurationSettings settings, IWorkspaceStorage workspaceStorage, IAttributeResolverLocator identifiers,
        ICallContextManager callContextManager, ICircularDependencyChecker circularDependencyChecker, IActionHandler actionHandler)
        // WorkspaceBase has private data workspace matching the public one - we have here publicDataSource not privateDataSource
        : base(publicDataSource, privateDataSource, publicDataSource, eddServer, workspaceViewer,
            defaultValueResolver, logger, settings, workspaceStorage, identifiers, callContextManager, circularDependencyChecker, Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier.WorkspaceId.Upload, actionHandler)
    {
        // descend notifications from the underlying workspaces
        ((IDataNotification)DataSource).NotifyValueChanged += HandleValueChanged;
        ((IDataNotification)DataSource).NotifyValueWritten += ProcessValueChanges;
    }

    #endregion Constructors

    #region Public methods

    #region IValueSupplier impl.

    /// <summary>
    /// Begins the get value.
    /// </summary>
    /// <param name="referenceIdentifier">The reference identifier.</param>
    /// <param name="context">In which context to call value.</param>
    /// <param name="callback">The callback.</param>
    /// <param name="state">The state.</param>
    /// <returns>The async result</returns>
    public override IAsyncResult BeginGetValue(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context, AsyncCallback callback, object state)
    {
        return BeginGetValue(referenceIdentifier, context, callback, state, true);
    }

    private IAsyncResult BeginGetValue(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context, AsyncCallback callback, object state, bool setPendingQuality)
    {
        // Both arguments are checked before the async result exists, so a bad call throws instead
        // of completing through the callback.
        if (null == referenceIdentifier)
        {
            throw new ArgumentNullException("referenceIdentifier");
        }

        if (null == callback)
        {
            throw new ArgumentNullException("callback");
        }

        AsyncResult<Value> asyncResult = new AsyncResult<Value>(callback, state);

        IVariable localVariable = GetWorkspaceStorage().Get(GetView().SystemId,
                                                 (IdedItemReferenceIdentifier)referenceIdentifier) as IVariable;

        // Only a locally stored variable with IsModified set is answered from storage. Anything
        // else is read from the device, and OnGetValueCompleted finishes the call using the
        // specifier and async result carried in the tuple state.
        if (localVariable == null || !localVariable.IsModified)
        {
            var getSourceValueSpecifier = new GetSourceValueSpecifier(GetView().SystemId, referenceIdentifier, ConfigurationSettings.DefaultParameterReadPriority, context, false);
            this.DataSource.BeginGetSourceValue(getSourceValueSpecifier, context, OnGetValueCompleted, new Tuple<GetSourceValueSpecifier, IAsyncResult>(getSourceValueSpecifier, asyncResult));
        }
        else
        {
            // Both timestamp parts take the current time because the value comes from local
            // storage, not from the device.
            var timestamp = new Timestamp(DateTime.UtcNow, DateTime.UtcNow);
            var qual = new DataQuality(QualityEnum.Good, null, QualityEnum.Good);
            // The good quality is first adjusted for the reference before actions and the range
            // check change it further.
            DataQuality secondaryQualityToUpdate = ResolveReferenceQuality(qual, referenceIdentifier, context);
            object returnValue;
            object originalValue;

            returnValue = localVariable.GetValue(referenceIdentifier);
            // The value is kept before the access actions run, so the code can tell whether an
            // action changed it.
            originalValue = returnValue;

            List<KeyValuePair<IdedValueItemReferenceIdentifier, object>> affectedPublicIds = null;
            // OnAccess actions may replace returnValue by reference and report other values they
            // produced in affectedPublicIds.
            bool handled = ActionHandler.ExecuteVariableActionsOnAccess(context, null, VariableActionType.OnAccess, WorkspaceHandle, referenceIdentifier, ref returnValue, out affectedPublicIds);

            if (handled)
            {
                // If the action left the value unchanged, a value it reported for the same access
                // key takes precedence and resets quality to good. Only the first match is used.
                if (AreValuesEqual(originalValue, returnValue))
                {
                    foreach (var item in affectedPublicIds)
                    {
                        if (((DdItemReferenceIdentifier)item.Key).ValueAccessKeyEquals((DdItemReferenceIdentifier)referenceIdentifier))
                        {
                            returnValue = item.Value;
                            secondaryQualityToUpdate = new DataQuality(QualityEnum.Good, null, QualityEnum.Good);
                            break;
                        }
                    }
                }
            }
            else
            {
                // A failed action keeps the value but marks it ActionFailed, preserving the
                // additional information from the resolved quality.
                secondaryQualityToUpdate = new DataQuality(QualityEnum.FailedToExecuteVariableRefreshAction, secondaryQualityToUpdate.AdditionalInformation, QualityEnum.Good);
            }

            if ((null != returnValue) &&
                (((DdItemReferenceIdentifier)referenceIdentifier).ResolvedItemType == ItemTypeEnum.Bit))
            {
                // For a bit enumeration, the last key element's ItemId acts as the bit mask and
                // the result is 1u or 0u. For example, mask 0x04 with stored 0x06 gives 1, and
                // with stored 0x01 gives 0.
                returnValue = (referenceIdentifier.ValueAccessKey.KeyElements.Last().ItemId & Convert.ToUInt64(returnValue)) != 0 ? 1u : 0u;
            }

            // A locally edited value that passes the range check is marked PendingDownload, since
            // it is not yet on the device.
            if (setPendingQuality && IsValueInRange(referenceIdentifier, context, returnValue))
            {
                secondaryQualityToUpdate.UpdateSecondaryQuality(QualityEnum.PendingDownload);
            }

            var returnedValue = new Value(returnValue, timestamp, secondaryQualityToUpdate);
            // The result is completed synchronously, so the callback runs before this method
            // returns.
            asyncResult.SetAsCompleted(returnedValue, null, true);
        }
        return asyncResult;
    }

    /// <summary>
    /// Begins the get value without pending quality.
    /// </summary>
    /// <param name="referenceIdentifier">The reference identifier.</param>
    /// <param name="context">The context.</param>
    /// <param name="callback">The callback.</param>
    /// <param name="state">The state.</param>
    /// <returns></returns>
    public override IAsyncResult BeginGetValueWithoutPendingQuality(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context, AsyncCallback callback, object state)
    {
        // This is the same path as BeginGetValue, but local values do not get PendingDownload
        // here.
        return BeginGetValue(referenceIdentifier, context, callback, state, false);
    }

    #endregion IValueSupplier impl.

    #endregion Public methods

}
