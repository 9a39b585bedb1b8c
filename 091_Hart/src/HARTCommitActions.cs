/*
 * Decides after a commit whether the device needs a follow-up step and, if it does, runs one of
 * two alternatives. ExecutePostActions reads item 160 from the device workspace, and reads item
 * 156 when bit 2 of item 160 is clear; either read can enable the step. It then asks the EDD
 * service which of items 4108, 4011 and 4012 exist. If 4108 exists it invokes that action;
 * otherwise it sets 4011 to zero and sends a builtin request with 39 through the online data
 * source. An unusable or null read is logged and ends the method without acting.
 */
using System;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.SendRequest;

public class HartCommitActions : ICommitActions
{
  /// <summary>
  /// Supplies the device workspace handles and the synchronous value reads and writes used in
  /// ExecutePostActions.
  /// </summary>
  private readonly IWorkspaceDirector _workspaceDirector;
  private readonly IEddService _eddService;
  private readonly ILogger _logger;
  private readonly IActionHandler _actionHandler;
  /// <summary>
  /// This and _callbackContext are passed unchanged into the action invocation specifier.
  /// </summary>
  private readonly IActionConfigureCallback _callback;
  private readonly object _callbackContext;

  /// <summary>
  /// Initializes a new instance of the <see cref="HartCommitActions"/> class.
  /// </summary>
  public HartCommitActions(IWorkspaceDirector workspaceDirector, IEddService eddService, IActionHandler actionHandler, ILogger logger, IActionConfigureCallback callback, object callbackContext)
  {
    this._workspaceDirector = workspaceDirector;
    this._eddService = eddService;
    this._actionHandler = actionHandler;
    this._logger = logger;
    this._callback = callback;
    this._callbackContext = callbackContext;
  }

  /// <inheritdoc />
  public void ExecutePostActions(IOnlineDataSource onlineDataSource, CallHandleContext context)
  {
    var flagId = this.GetIdRef(160U);
    var handle = this._workspaceDirector.GetWorkspaceHandle(WorkspaceId.Device);
    // Begin is followed at once by End, so the read blocks until the value arrives; the completion
    // callback passed to Begin does nothing.
    Value deviceFlagVal = this._workspaceDirector.EndGetUnscaledValue(_workspaceDirector.BeginGetUnscaledValue(new GetValueSpecifier(flagId, handle, context.Context), context, (c) => { }, null));
    var hartEnabled = false;
    if (deviceFlagVal.Quality.IsUsable)
    {
      var deviceFlags = deviceFlagVal.Data;
      if (deviceFlags != null)
      {
        // Example: a flag value of 6 (binary 110) has bit 2 set and enables the step directly; 5
        // (binary 101) does not, so the method falls back to reading item 156.
        if ((Convert.ToUInt32(deviceFlags) & 2U) == 2U)
        {
          hartEnabled = true;
        }
        else
        {
          var universalRevisionVal = this._workspaceDirector.EndGetUnscaledValue(
            _workspaceDirector.BeginGetUnscaledValue(
              new GetValueSpecifier(this.GetIdRef(156U), handle, context.Context),
              context, (c) => { }, null));
          if (universalRevisionVal.Quality.IsUsable)
          {
            uint universalRevision;
            if (universalRevisionVal.Data != null)
            {
              universalRevision = Convert.ToUInt32(universalRevisionVal.Data);
              // Only the values 3 and 4 enable the step; any other value leaves hartEnabled false
              // and logs nothing.
              switch (universalRevision)
              {
                case 3U:
                case 4U:
                  hartEnabled = true;
                  break;
              }
            }
            else
            {
              var hartLogEntry = new LogEntry(
                "HARTCommitActions::BurnEEProm failed to read the Universal Revision",
                new List<string>()
                {
                  "OnlineDataSource", "Configuration"
                }, System.Diagnostics.TraceEventType.Error);
              this._logger.Log(hartLogEntry);
            }
          }
          else
          {
            var hartLogEntry = new LogEntry(
              "HARTCommitActions::BurnEEProm failed to read the Universal Revision",
              new List<string>()
              {
                "OnlineDataSource", "Configuration"
              }, System.Diagnostics.TraceEventType.Error);
            this._logger.Log(hartLogEntry);
          }
        }
      }
      else
      {
        var hartLogEntry = new LogEntry(
          "HARTCommitActions::BurnEEProm device flag value is null",
          new List<string>()
          {
            "OnlineDataSource", "Configuration"
          }, System.Diagnostics.TraceEventType.Error);
        this._logger.Log(hartLogEntry);
      }
    }
    else
    {
      var hartLogEntry = new LogEntry(
        "HARTCommitActions::BurnEEProm unusable quality of device flag",
        new List<string>()
        {
          "OnlineDataSource", "Configuration"
        }, System.Diagnostics.TraceEventType.Error);
      this._logger.Log(hartLogEntry);
    }

    // hartEnabled is still false after every logged failure above, and after a clear bit with any
    // other value of item 156, so none of the steps below run in those cases.
    if (!hartEnabled)
    {
      return;
    }

    var flagSetLogEntry = new LogEntry("HARTCommitActions::BurnEEProm device flag bit is set", new List<string>()
    {
      "OnlineDataSource", "Configuration"
    }, System.Diagnostics.TraceEventType.Information);
    this._logger.Log(flagSetLogEntry);

    // The result is indexed by position below, so index 0 is item 4108, index 1 is 4011 and index
    // 2 is 4012.
    var methodExists = this._eddService.DoItemsExist(new List<ItemId>()
    {
      new ItemId(4108U),
      new ItemId(4011U),
      new ItemId(4012U)
    }, context);

    // The result is materialised only when it is not already a list, so the indexed lookups below
    // do not re-enumerate a lazy sequence.
    var methodExistsVals = (methodExists as IList<bool>) ?? methodExists.ToList<bool>();
    // Action 4108 takes precedence; the set-and-send path runs only when 4108 is absent and both
    // 4011 and 4012 exist.
    if (methodExistsVals.ElementAt<bool>(0))
    {
      var sourceId =
        new ReferenceIdentifierBuilder().MakeFullNonValueReferenceIdentifier(ItemTypeEnum.Action,
          new CompoundKey(
            new List<ReferenceIdentifierElement>()
            {
              new ReferenceIdentifierElement(ItemTypeEnum.Action, 4108U)
            }));
      var specifier = new InvokeActionSpecifier(sourceId,
        this._workspaceDirector.GetWorkspaceHandle(WorkspaceId.Device), this._callback, this._callbackContext,
        context.Context, true);
      var actionResult = this._actionHandler.BeginInvokeAction(specifier, this._workspaceDirector.GetWorkspaceHandle(WorkspaceId.Device), context, (c) => { }, null);
      // Calling End straight after Begin makes the action invocation block until it completes.
      this._actionHandler.EndInvokeAction(actionResult);
    }
    else if (methodExistsVals.ElementAt<bool>(1) && methodExistsVals.ElementAt<bool>(2))
    {
      // Item 4011 is written with 0 before the builtin request is sent.
      var setSpecifier = new SetValueSpecifier(this.GetIdRef(4011U), 0, this._workspaceDirector.GetWorkspaceHandle(WorkspaceId.Device), context.Context);
      this._workspaceDirector.SetUnscaledValue(setSpecifier, context);
      var protocolPayload = new HartSendRequestPayload(39U, 0U);
      var sendRequestResult = default(SendCommRequestSourceValueResult);
      // The send result returned through the out parameter is not inspected.
      onlineDataSource.SendBuiltin(context, protocolPayload, out sendRequestResult);
    }
    else
    {
      var hartLogEntry = new LogEntry("HARTCommitActions::BurnEEProm device flag bit is set but no method nor command was found to execute", new List<string>()
      {
        "OnlineDataSource", "Configuration"
      }, System.Diagnostics.TraceEventType.Information);
      this._logger.Log(hartLogEntry);
    }
  }

  /// <summary>
  /// Gets the item reference id for an unnamed variable.
  /// </summary>
  /// <param name="itemId">The variable item identifier.</param>
  /// <returns>An unnamed variable reference id.</returns>
  private IdedValueItemReferenceIdentifier GetIdRef(uint itemId)
  {
    var idRef = new ReferenceIdentifierElement(ItemTypeEnum.Variable, itemId);
    var elements = new List<ReferenceIdentifierElement>()
    {
      idRef
    };
    // The same one-element list backs both compound keys, so the identifier is keyed by that
    // variable id alone.
    return new IdedValueItemReferenceIdentifier(ItemTypeEnum.Variable, new CompoundKey(elements), new CompoundKey(elements));
  }
}
