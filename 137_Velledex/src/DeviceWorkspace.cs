/*
 * Implements the device workspace, which sends writes either to the reference data source or to
 * its own storage, and can answer reads with a default value when a variable's validity is false.
 * WriteValues splits a batch: identifiers for which IsDefinedInClass holds are sent together to
 * base.DataSource, and all others go one at a time through WriteVariableValue. WriteVariableValue
 * refuses any write whose validity, from GetIndexVariableValue, is false. When the constructor
 * flag is set, BeginGetValue checks validity in its own call context before reading.
 * NotifyStateChanged raises ValueChanged for subscribers.
 */
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.CircularDependencyChecker;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;

using System;
using System.Collections.Generic;
using System.Linq;

public class DeviceWorkspace : ModifiableWorkspace, IWorkspaceCompletionNotifier, ICommitWorkspace, IWritableWorkspace, IWorkspace, IDataNotification, IDisposable, IDataSource
{
  /// <summary>
  /// Turns on the validity check in BeginGetValue; when false, reads go straight to the base
  /// implementation.
  /// </summary>
  private readonly bool _enableWorkspaceLevelValidityFalseForFailSafeActuator;

  private Action _changeValidValueEvent;
  /// <summary>
  /// Lock-free accessors: each attempt builds a new delegate from the value read, and
  /// CompareExchange stores it only if the field still holds that value; otherwise the loop retries
  /// with what another thread stored, so concurrent subscriptions are not lost.
  /// </summary>
  public event Action ValueChanged
  {
    add
    {
      Action current;
      Action seen = _changeValidValueEvent;
      do
      {
        current = seen;

        Action updated = (Action)System.Delegate.Combine(current, value);

        seen = System.Threading.Interlocked.CompareExchange(ref _changeValidValueEvent, updated, current);
      }
      while (seen != current);
    }
    remove
    {
      Action current;
      Action seen = _changeValidValueEvent;
      do
      {
        current = seen;

        Action updated = (Action)System.Delegate.Remove(current, value);

        seen = System.Threading.Interlocked.CompareExchange(ref _changeValidValueEvent, updated, current);
      }
      while (seen != current);
    }
  }

  public DeviceWorkspace(IDataSource referenceDataSource, IEddService eddService, IView currentView, IWorkspaceStorage nativeDataStorage, IAttributeResolverLocator attributeResolverLocator, IDefaultValueResolver defaultValueResolver, ILogger logger, IConfigurationSettings configurationSettings, ICallContextManager callContextManager, ICircularDependencyChecker circularDependencyChecker, IActionHandler actionHandler, bool enableWorkspaceLevelValidityFalseForFailSafeActuator)
    : base(referenceDataSource, eddService, currentView, nativeDataStorage, attributeResolverLocator, defaultValueResolver, logger, configurationSettings, callContextManager, circularDependencyChecker, WorkspaceId.Device, actionHandler)
  {
    _enableWorkspaceLevelValidityFalseForFailSafeActuator = enableWorkspaceLevelValidityFalseForFailSafeActuator;
  }

  public override WorkspaceId GetDatasourceId()
  {
    return WorkspaceId.Device;
  }

  protected override void NotifyStateChanged()
  {
    // The local copy keeps a concurrent unsubscribe from nulling the field between the check and
    // the call.
    Action actionPropertyValidValueChanged = _changeValidValueEvent;
    if (actionPropertyValidValueChanged != null)
      actionPropertyValidValueChanged();
  }

  public override List<WriteValueInfoResult> WriteValues(SystemId systemId, List<WriteValueInfo> writeValueList, CallHandleContext context, bool forBuiltinSaveValues, bool shouldTrySyncCcc)
  {
    List<WriteValueInfoResult> resultToReturn = new List<WriteValueInfoResult>();

    List<WriteValueInfo> finalWriteValueList = new List<WriteValueInfo>();


    try
    {
      // Results of local writes are added during the loop and batch results after it, so the
      // output order can differ from the input: input [A class-defined, B not] gives [B's result,
      // A's result].
      foreach (WriteValueInfo writeValue in writeValueList)
      {
        // Class-defined items are re-created with the third argument set to true before batching.
        if (IsDefinedInClass(writeValue.ValueIdentifier, context))
        {
          finalWriteValueList.Add(new WriteValueInfo(writeValue.ValueIdentifier, writeValue.Value, true));
        }
        else
        {
          Status writeStatus = WriteVariableValue(writeValue.ValueIdentifier, context, writeValue.Value, true, forBuiltinSaveValues);
          resultToReturn.Add(new WriteValueInfoResult(writeValue, writeStatus));
        }
      }

      if (finalWriteValueList.Any())
      {
        foreach (WriteValueInfoResult writeResult in base.DataSource.WriteValues(this.GetView().SystemId, finalWriteValueList, context, forBuiltinSaveValues, true))
        {
          resultToReturn.Add(writeResult);
        }
      }
    }
    catch (ObjectDisposedException)
    {
      // On disposal, results gathered so far are dropped and an empty list is returned; writes
      // already made are not reverted here.
      resultToReturn.Clear();
    }

    return resultToReturn;
  }

  protected override Status WriteVariableValue(IdedValueItemReferenceIdentifier valueReferenceIdentifier, CallHandleContext context, object value, bool registerWriteOperation, bool forBuiltinSaveValues)
  {
    // Validity is checked before routing, so class-defined values with false validity also throw.
    if (!this.GetIndexVariableValue(valueReferenceIdentifier, context))
      throw new StatusException(new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.CouldNotUpdateValueSetValueIsParameterUnavailable), "Setting value on variable with false validity.");

    if (!this.IsDefinedInClass(valueReferenceIdentifier, context))
      return base.WriteVariableValue(valueReferenceIdentifier, context, value, registerWriteOperation, forBuiltinSaveValues);

    // A one-item batch. An empty reply maps to IgnoredParameterWrite, success is replaced by a new
    // default ConfigurationStatus, and a failure status is passed back unchanged.
    List<WriteValueInfoResult> systemResults = base.DataSource.WriteValues(this.GetView().SystemId, new List<WriteValueInfo>
    {
      new WriteValueInfo(valueReferenceIdentifier, value, true)
    }, context, forBuiltinSaveValues, true);

    if (!systemResults.Any())
    {
      return new ConfigurationStatus((System.Enum)StatusCodes.ConfigurationStatusCode.IgnoredParameterWrite);
    }
    else
    {
      Status writeStatus = systemResults[0].Status;

      if (writeStatus.IsSuccessful)
      {
        return new ConfigurationStatus();
      }
      else
      {
        return writeStatus;
      }
    }
  }

  public override System.IAsyncResult BeginGetValue(IdedValueItemReferenceIdentifier referenceIdentifier, CallHandleContext context, AsyncCallback callback, object state)
  {
    if (!_enableWorkspaceLevelValidityFalseForFailSafeActuator)
      return base.BeginGetValue(referenceIdentifier, context, callback, state);

    IVariable storedVariable = GetWorkspaceStorage().Get(GetView().SystemId, referenceIdentifier) as IVariable;
    // A modified stored variable skips the validity check, so pending edits are read normally even
    // when validity is false.
    if (storedVariable != null && storedVariable.IsModified)
      return base.BeginGetValue(referenceIdentifier, context, callback, state);

    AsyncResult<Value> asyncResultTemp = null;

    // Validity is judged in a separate context, which is destroyed before either return path.
    CallHandleContext validityContext = callContextManager.CreateCallContext((IDeviceWorkspace)base.DataSource, context.Context, "Validity evaluation for device workspace");

    if (!GetIndexVariableValue(referenceIdentifier, validityContext))
    {
      asyncResultTemp = new AsyncResult<Value>(callback, state);

      object rawValue = defaultValueResolver.GetDefaultValue(referenceIdentifier, validityContext).Data;

      // Primary quality NotAvailable, secondary Good; the secondary becomes DdDefaultValue only if
      // the masked default passes the range check, which uses the caller's context rather than the
      // validity context.
      DataQuality quality = new DataQuality(QualityEnum.NotAvailable, new Status(StatusCodes.ConfigurationStatusCode.CouldNotUpdateValueSetValueIsParameterUnavailable, StatusType.Fdi, true), QualityEnum.Good);

      object updatedRawValue = new ValueBitMasker().MaskBitIfNecessary(referenceIdentifier, rawValue);

      if (IsValueInAllowedRange(referenceIdentifier, context, updatedRawValue))
        quality.UpdateSecondaryQuality(QualityEnum.DdDefaultValue);

      // The result is complete before it is returned, with both timestamps set to the current UTC
      // time.
      asyncResultTemp.SetAsCompleted(new Value(updatedRawValue, new Timestamp(DateTime.UtcNow, DateTime.UtcNow), quality), null, true);
    }

    callContextManager.DestroyCallContext(validityContext.CallHandle, "Validity evaluation for device workspace");

    // A null result means validity was true, so the normal asynchronous read runs.
    if (asyncResultTemp == null)
      return base.BeginGetValue(referenceIdentifier, context, callback, state);

    return asyncResultTemp;
  }
}
