/*
 * Tracks device state per device for a device model: locks, edit-mode sessions, modified-variable
 * subscriptions and cached device icons, each in its own concurrent dictionary. Lock and edit-mode
 * calls go straight to the given IAccessControl, and the result is cached under its browse path so
 * repeat calls return the stored status instead of calling the device again. Subscriptions share
 * one ModifiedVariableListHandler per view browse path, with a count of subscribers, and the pre-
 * and post-commit queries read modified parameter names from that handler. Every public operation
 * builds a numbered step trace in a StringBuilder and logs it in a finally block, along with any
 * status. Dispose tears down in order on a background task: handlers first, then edit sessions are
 * aborted, then locks are exited.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Velledex.CCS.Async;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceModel.Core.DeviceModelServices.ModifiedVariableListUtility;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceModel.Core.DeviceModelServices
{
  public class DeviceModelAdministrator : IDeviceModelAdministrator, IDisposable
  {

    #region Private member variables

    /// <summary>
    /// Required by both constructors; every method logs through it, including from its catch and
    /// finally blocks.
    /// </summary>
    private readonly ILogger _logger;
    /// <summary>
    /// Set only by the three-argument constructor; GetPreCommitActions and GetPostCommitActions
    /// call it, so those methods need an instance built that way.
    /// </summary>
    private readonly IPrePostCommitActionService _prePostCommitActionService;
    /// <summary>
    /// Not null-checked here; it is only handed on to each new ModifiedVariableListHandler.
    /// </summary>
    private readonly IEventAggregator _eventAggregator;
    /// <summary>
    /// Keyed by GetKey. Holds the access control with the result of its InitLock call, so repeat
    /// InitLockAsync calls return the cached result and Dispose can later call ExitLock on each
    /// held device. A result is cached whether or not its status succeeded, and only a successful
    /// ExitLock removes it.
    /// </summary>
    private readonly ConcurrentDictionary<string, Tuple<IAccessControl, SingleResult<string>>> _lockedDevicesDictionary =
      new ConcurrentDictionary<string, Tuple<IAccessControl, SingleResult<string>>>();

    /// <summary>
    /// Same shape as the lock cache, for edit mode. AbortEditMode and ExitEditMode only call the
    /// device when its key is present here, and they remove it only on success.
    /// </summary>
    private readonly ConcurrentDictionary<string, Tuple<IAccessControl, SingleResult<string>>> _enterEditedDevicesDictionary =
      new ConcurrentDictionary<string, Tuple<IAccessControl, SingleResult<string>>>();

    /// <summary>
    /// Keyed by the view's BrowsePath. The count tracks how many callers share a handler, so the
    /// handler is disposed only when the last subscriber leaves.
    /// </summary>
    private readonly ConcurrentDictionary<string, Tuple<ModifiedVariableListHandler, ModifiedVariableListInstanceCount>>
      _modifiedVariableListHandlerDictionary =
        new ConcurrentDictionary<string, Tuple<ModifiedVariableListHandler, ModifiedVariableListInstanceCount>>();

    /// <summary>
    /// Icon bytes keyed by the view Id's string form. Only successfully read icons are added, and
    /// nothing in this class removes entries, not even Dispose.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte[]> _deviceIconBytesDictionary = new ConcurrentDictionary<string, byte[]>();

    /// <summary>
    /// Guards Dispose(bool) so the teardown work is queued at most once.
    /// </summary>
    private bool _disposed;

    #endregion


    #region Constructor

    /// <summary>
    /// Logger and commit-action service are mandatory and throw ArgumentNullException when null;
    /// the event aggregator may be null.
    /// </summary>
    public DeviceModelAdministrator(ILogger logger, IPrePostCommitActionService prePostCommitActionService, IEventAggregator eventAggregator)
    {
      _logger = logger ?? throw new ArgumentNullException(nameof(logger));
      _prePostCommitActionService = prePostCommitActionService ?? throw new ArgumentNullException(nameof(prePostCommitActionService));
      _eventAggregator = eventAggregator;
    }

    /// <summary>
    /// Only the logger is set, so the commit-action service and event aggregator stay null.
    /// </summary>
    public DeviceModelAdministrator(ILogger logger)
    {
      _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    #endregion


    #region Public methods

    /// <summary>
    /// Despite the async signature, the only await is on a completed Task.FromResult, so the device
    /// InitLock call runs synchronously on the caller's thread. On a first call for key "A", the
    /// trace reads 1 Key Identifier, 2 Locking device, 3 completed after N ms. A second call reads
    /// 1 Key Identifier, 2 Device is already locked, and returns the cached status.
    /// </summary>
    public async Task<Status> InitLockAsync(IAccessControl accessControl)
    {
      StringBuilder sb = new StringBuilder();
      int counter = 0;
      string key = GetKey(accessControl);
      SingleResult<string> lockResult = null;
      // counter numbers each trace line so the order of steps can be read back from the single log
      // entry written in finally.
      sb.Append($"{++counter}. Key Identifier: {key}.\n");

      try
      {
        if (_lockedDevicesDictionary.ContainsKey(key))
        {
          sb.Append($"{++counter}. Device is already locked. Returning lock status from the dictionary.\n");
          // Returns the status cached by an earlier call, even a failed one, without calling the
          // device again.
          lockResult = _lockedDevicesDictionary[key]?.Item2;
        }
        else
        {
          sb.Append($"{++counter}. Locking device.\n");
          Stopwatch sw = new Stopwatch();
          sw.Start();
          lockResult = accessControl.InitLock();
          sw.Stop();
          sb.Append($"{++counter}. Locking device completed after {sw.ElapsedMilliseconds}ms. Will now cache the result to dictionary.\n");
          // Nothing is cached if InitLock throws, so the next call tries the device again.
          _lockedDevicesDictionary.TryAdd(key, Tuple.Create(accessControl, lockResult));
        }
      }
      catch (Exception ex)
      {
        // Exceptions are logged and swallowed; lockResult stays null and the method returns a null
        // Status.
        DeviceModelAdministratorLogEntry log = new DeviceModelAdministratorLogEntry($"An error was encountered while locking {key}.", new List<string> { "InitLock" }, TraceEventType.Error)
        {
          ExtendedProperties = { { "Error", ex } }
        };

        _logger.Log(log);
      }
      finally
      {
        // Runs on both the success and exception paths, so every call produces exactly one
        // Information entry with the full step trace.
        if (lockResult == null)
        {
          sb.Append($"{++counter}. Lock status is NULL. There's something wrong here!!!\n");
        }

        DeviceModelAdministratorLogEntry logEntry = new DeviceModelAdministratorLogEntry(sb, new List<string> { "InitLock" }, TraceEventType.Information);

        if (lockResult != null)
        {
          logEntry.ExtendedProperties.Add("Status", lockResult.Status);
        }

        _logger.Log(logEntry);
      }

      // Yields the cached or fresh status, or null when the lock call threw.
      return await Task.FromResult(lockResult?.Status);
    }

    /// <summary>
    /// Always calls the device, whether or not the key is in the lock cache, and evicts the entry
    /// only when the unlock succeeds. A failed unlock leaves the entry in place, so InitLockAsync
    /// keeps returning the old cached lock status.
    /// </summary>
    public async Task<Status> ExitLock(IAccessControl accessControl)
    {
      StringBuilder sb = new StringBuilder();
      int counter = 0;
      string key = GetKey(accessControl);
      sb.Append($"{++counter}. Key Identifier: {key}.\n");
      SingleResult<string> unlockResult = null;

      try
      {
        sb.Append($"{++counter}. Unlocking device.\n");
        Stopwatch sw = new Stopwatch();
        sw.Start();
        unlockResult = accessControl.ExitLock();
        sw.Stop();
        sb.Append($"{++counter}. Unlocking device completed after {sw.ElapsedMilliseconds}ms.\n");

        // Removing only on success keeps the device listed, so Dispose will still try ExitLock on
        // it later.
        if (unlockResult.Status.IsSuccessful)
        {
          sb.Append($"{++counter}. Will remove the device to the dictionary of locked devices.\n");
          _lockedDevicesDictionary.TryRemove(key, out _);
        }
      }
      catch (Exception ex)
      {
        DeviceModelAdministratorLogEntry log = new DeviceModelAdministratorLogEntry($"An error was encountered while unlocking {key}.", new List<string> { "ExitLock" }, TraceEventType.Error)
        {
          ExtendedProperties = { { "Error", ex } }
        };

        _logger.Log(log);
      }
      finally
      {
        if (unlockResult == null)
        {
          sb.Append($"{++counter}. Unlock status is NULL. There's something wrong here!!!\n");
        }

        DeviceModelAdministratorLogEntry logEntry = new DeviceModelAdministratorLogEntry(sb, new List<string> { "ExitLock" }, TraceEventType.Information);

        if (unlockResult != null)
        {
          logEntry.ExtendedProperties.Add("Status", unlockResult.Status);
        }

        _logger.Log(logEntry);
      }

      return await Task.FromResult(unlockResult?.Status);
    }

    /// <summary>
    /// Mirrors InitLockAsync for edit mode: the first call per key calls EnterEditMode and caches
    /// the result whatever its status, and later calls return the cached status. The cached entry
    /// is what makes AbortEditMode and ExitEditMode reach the device.
    /// </summary>
    public async Task<Status> EnterEditMode(IAccessControl accessControl)
    {
      StringBuilder sb = new StringBuilder();
      int counter = 0;
      string key = GetKey(accessControl);
      sb.Append($"{++counter}. Key Identifier: {key}.\n");
      SingleResult<string> enterEditModeResult = null;

      try
      {
        if (!_enterEditedDevicesDictionary.ContainsKey(key))
        {
          sb.Append($"{++counter}. Entering edit mode.\n");
          Stopwatch sw = new Stopwatch();
          sw.Start();
          enterEditModeResult = accessControl.EnterEditMode();
          sw.Stop();
          sb.Append($"{++counter}. Entering device to edit mode completed after {sw.ElapsedMilliseconds}ms. Will now cache the result to dictionary.\n");

          _enterEditedDevicesDictionary.TryAdd(key, Tuple.Create(accessControl, enterEditModeResult));
        }
        else
        {
          sb.Append($"{++counter}. Device is already in edit mode. Retrieving status from the dictionary.\n");
          // The null-conditional guards against a null tuple; the status comes from the earlier,
          // possibly failed, enter call.
          enterEditModeResult = _enterEditedDevicesDictionary[key]?.Item2;
        }
      }
      catch (Exception ex)
      {
        DeviceModelAdministratorLogEntry log = new DeviceModelAdministratorLogEntry($"An error was encountered while entering edit mode {key}.", new List<string> { "EnterEditMode" }, TraceEventType.Error)
        {
          ExtendedProperties = { { "Error", ex } }
        };

        _logger.Log(log);
      }
      finally
      {
        if (enterEditModeResult == null)
        {
          sb.Append($"{++counter}. Enter edit mode status is NULL. There's something wrong here!!!\n");
        }

        DeviceModelAdministratorLogEntry logEntry = new DeviceModelAdministratorLogEntry(sb, new List<string> { "EnterEditMode" }, TraceEventType.Information);

        if (enterEditModeResult != null)
        {
          logEntry.ExtendedProperties.Add("Status", enterEditModeResult.Status);
        }

        _logger.Log(logEntry);
      }

      return await Task.FromResult(enterEditModeResult?.Status);
    }


    /// <summary>
    /// Calls the device only when the key is in the edit-mode cache. The return inside try still
    /// runs the finally logging before the value leaves the method.
    /// </summary>
    public async Task<Status> AbortEditMode(IAccessControl accessControl)
    {
      StringBuilder sb = new StringBuilder();
      int counter = 0;
      string key = GetKey(accessControl);
      sb.Append($"{++counter}. Key Identifier: {key}.\n");
      SingleResult<string> abortEditModeResult = null;

      try
      {
        if (_enterEditedDevicesDictionary.ContainsKey(key))
        {
          sb.Append($"{++counter}. Aborting edit mode device.\n");
          Stopwatch sw = new Stopwatch();
          sw.Start();
          abortEditModeResult = accessControl.AbortEditMode();
          sw.Stop();
          sb.Append($"{++counter}. Aborting edit mode completed after {sw.ElapsedMilliseconds}ms.\n");

          // On failure the entry stays cached, so a later abort or a Dispose will try again.
          if (abortEditModeResult.Status.IsSuccessful)
          {
            sb.Append($"{++counter}. Will remove the device to the dictionary of devices in edit mode.\n");
            _enterEditedDevicesDictionary.TryRemove(key, out _);
          }

          // Only this path returns the device's own status; any other path reaches the success
          // status at the end.
          return await Task.FromResult(abortEditModeResult.Status);
        }
      }
      catch (Exception ex)
      {
        DeviceModelAdministratorLogEntry log = new DeviceModelAdministratorLogEntry($"An error was encountered while aborting edit mode {key}.", new List<string> { "AbortEditMode" }, TraceEventType.Error)
        {
          ExtendedProperties = { { "Error", ex } }
        };

        _logger.Log(log);
      }
      finally
      {
        if (abortEditModeResult == null)
        {
          sb.Append($"{++counter}. Abort edit mode status is NULL. There's something wrong here!!!\n");
        }

        DeviceModelAdministratorLogEntry logEntry = new DeviceModelAdministratorLogEntry(sb, new List<string> { "AbortEditMode" }, TraceEventType.Information);

        if (abortEditModeResult != null)
        {
          logEntry.ExtendedProperties.Add("Status", abortEditModeResult.Status);
        }

        _logger.Log(logEntry);
      }


      // Reached when the device was not in edit mode or the abort threw. In both cases a
      // successful client Status with no message is returned, so callers cannot tell these cases
      // apart from a real successful abort.
      return await Task.FromResult(new Status(null, StatusType.Client, true));
    }

    /// <summary>
    /// Same gate as AbortEditMode: the device is called only for keys in the edit-mode cache.
    /// serviceReason is passed straight through, and the whole ExitEditModeResult, including its
    /// view error details, is returned on that path.
    /// </summary>
    public async Task<ExitEditModeResult> ExitEditMode(IAccessControl accessControl, string serviceReason)
    {
      StringBuilder sb = new StringBuilder();
      int counter = 0;
      string key = GetKey(accessControl);
      sb.Append($"{++counter}. Key Identifier: {key}.\n");
      ExitEditModeResult exitEditModeResult = null;

      try
      {
        if (_enterEditedDevicesDictionary.ContainsKey(key))
        {
          sb.Append($"{++counter}. Exiting edit mode device.\n");
          Stopwatch sw = new Stopwatch();
          sw.Start();
          exitEditModeResult = accessControl.ExitEditMode(serviceReason);
          sw.Stop();
          sb.Append($"{++counter}. Exiting device in edit mode completed after {sw.ElapsedMilliseconds}ms.\n");

          if (exitEditModeResult.Status.IsSuccessful)
          {
            // The browse path is added to the trace so the log shows which device left edit mode.
            sb.Append($"{++counter}. Will remove the device to the dictionary of devices in edit mode.\n{accessControl.BrowsePath}\n");
            _enterEditedDevicesDictionary.TryRemove(key, out _);
          }

          return await Task.FromResult(exitEditModeResult);
        }
      }
      catch (Exception ex)
      {
        DeviceModelAdministratorLogEntry log = new DeviceModelAdministratorLogEntry($"An error was encountered while exiting edit mode {key}.", new List<string> { "ExitEditMode" }, TraceEventType.Error)
        {
          ExtendedProperties = { { "Error", ex } }
        };

        _logger.Log(log);
      }
      finally
      {
        if (exitEditModeResult == null)
        {
          sb.Append($"{++counter}. Exit edit mode status is NULL. There's something wrong here!!!\n");
        }

        DeviceModelAdministratorLogEntry logEntry = new DeviceModelAdministratorLogEntry(sb, new List<string> { "ExitEditMode" }, TraceEventType.Information);

        if (exitEditModeResult != null)
        {
          logEntry.ExtendedProperties.Add("Status", exitEditModeResult.Status);
        }

        _logger.Log(logEntry);
      }

      // Reached when the key was not cached or the exit threw. Unlike AbortEditMode, this
      // fall-through returns a failed client Status with an empty error-detail list.
      exitEditModeResult = new ExitEditModeResult(new Status(null, StatusType.Client, false), new List<ViewErrorDetail>());

      return await Task.FromResult(exitEditModeResult);
    }

    /// <summary>
    /// Asks the cached handler for this view; without a subscription there is no modified list to
    /// inspect, so the answer is false.
    /// </summary>
    public bool IsAnyLoopWarningOrCriticalEdited(IView deviceView)
    {
      if (_modifiedVariableListHandlerDictionary.TryGetValue(deviceView.BrowsePath, out Tuple<ModifiedVariableListHandler, ModifiedVariableListInstanceCount> modifiedVariableListHandler))
      {
        return modifiedVariableListHandler.Item1.AnyCriticalOrLoopWarning();
      }

      return false;
    }



    /// <summary>
    /// Keyed by view BrowsePath. The first caller creates a handler and awaits its subscription,
    /// then caches it with a fresh instance count. Later callers get the handler's stored
    /// SubscriptionStatus and increment the count. Every subscribe should be paired with
    /// UnsubscribeFromModifiedVariableListAsync so the count can reach zero.
    /// </summary>
    public async Task<Status> SubscribeToModifiedVariableListAsync(IView deviceView, IEditInProgressNotificationCallback editInProgressNotificationCallback)
    {
      StringBuilder sb = new StringBuilder();
      int counter = 0;
      Status status = null;
      string key = deviceView.BrowsePath;
      ModifiedVariableListHandler modifiedVariableListHandler = null;
      Stopwatch sw = null;
      Tuple<ModifiedVariableListHandler, ModifiedVariableListInstanceCount> modifiedVariableListHandlerTuple = null;

      sb.Append($"{++counter}. Key Identifier: {key}.\n");

      try
      {
        if (!_modifiedVariableListHandlerDictionary.ContainsKey(key))
        {
          sb.Append($"{++counter}. Creating modified list handler.\n");

          // The handler gets the callback of the first subscriber only; later subscribers reuse it
          // and their callbacks are not passed in.
          modifiedVariableListHandler = new ModifiedVariableListHandler(deviceView, editInProgressNotificationCallback, _logger, _eventAggregator);

          sb.Append($"{++counter}. Subscribing to ModifiedVariableList.\n");
          sw = new Stopwatch();
          sw.Start();

          // This is the only real await in the class, so it is the one place where a caller can
          // actually be suspended.
          status = await modifiedVariableListHandler.InitiateSubscriptionAsync();

          sw.Stop();
          sb.Append($"{++counter}. Subscription to ModifiedVariableList completed after {sw.ElapsedMilliseconds}ms. Will now cache the modified variable list handler. \n");

          // The handler is cached even when its subscription status is unsuccessful, so later
          // callers receive that same failed status.
          _modifiedVariableListHandlerDictionary[deviceView.BrowsePath] = Tuple.Create(modifiedVariableListHandler, new ModifiedVariableListInstanceCount());

          // The dictionary now owns the handler; clearing the locals leaves the cached tuple as
          // the only reference held by this method.
          modifiedVariableListHandler = null;
          sw = null;
        }
        else
        {
          _modifiedVariableListHandlerDictionary.TryGetValue(key, out modifiedVariableListHandlerTuple);

          if (modifiedVariableListHandlerTuple != null)
          {
            status = modifiedVariableListHandlerTuple.Item1.SubscriptionStatus;
            // Each reuse adds one to the count that UnsubscribeFromModifiedVariableListAsync
            // decrements.
            modifiedVariableListHandlerTuple.Item2.Increment();
          }

          sb.Append($"{++counter}. No need to re-subscribe. Handler already cached in the dictionary. \n");
        }
      }
      catch (Exception ex)
      {
        // An exception becomes a failed status that includes the exception text, so the caller
        // still gets a non-null result. Nothing is cached on this path.
        status = new Status($"Fail to Subscribe to ModifiedVariableList. Error: {ex}", StatusType.Client, false);

        DeviceModelAdministratorLogEntry log = new DeviceModelAdministratorLogEntry($"An error was encountered while subscribing to modified variable list {key}.", new List<string> { "SubscribeToModifiedVariableList" }, TraceEventType.Error)
        {
          ExtendedProperties = { { "Error", ex } }
        };

        _logger.Log(log);
      }
      finally
      {
        if (status == null)
        {
          sb.Append($"{++counter}. Subscription to modified variable list status is NULL. There's something wrong here!!!\n");
        }

        DeviceModelAdministratorLogEntry logEntry = new DeviceModelAdministratorLogEntry(sb, new List<string> { "SubscribeToModifiedVariableList" }, TraceEventType.Information);

        if (status != null)
        {
          logEntry.ExtendedProperties.Add("Status", status);
        }

        _logger.Log(logEntry);
      }

      return status;
    }


    /// <summary>
    /// Decrements the shared count and, when it reaches zero, removes and disposes the handler. A
    /// view with no cached handler is a no-op. The result is always a successful client Status, and
    /// errors are only logged, under the "Dispose" category.
    /// </summary>
    public async Task<Status> UnsubscribeFromModifiedVariableListAsync(IView deviceView)
    {
      try
      {
        if (_modifiedVariableListHandlerDictionary.ContainsKey(deviceView.BrowsePath))
        {
          if (_modifiedVariableListHandlerDictionary.TryGetValue(deviceView.BrowsePath, out Tuple<ModifiedVariableListHandler, ModifiedVariableListInstanceCount> modifiedVariableListHandlerTuple))
          {
            if (modifiedVariableListHandlerTuple.Item2.Decrement() == 0)
            {
              // The tuple from TryRemove replaces the one just read; either way its handler is
              // disposed after it has left the dictionary.
              _modifiedVariableListHandlerDictionary.TryRemove(deviceView.BrowsePath, out modifiedVariableListHandlerTuple);
              modifiedVariableListHandlerTuple.Item1.Dispose();
            }
          }
        }
      }
      catch (Exception ex)
      {

        DeviceModelAdministratorLogEntry log = new DeviceModelAdministratorLogEntry("An error was encountered while calling UnsubscribeFromModifiedVariableListAsync() in DeviceModelAdministrator", new List<string> { "Dispose" }, TraceEventType.Error)
        {
          ExtendedProperties = { { "Error", ex } }
        };

        _logger.Log(log);
      }

      return await Task.FromResult(new Status(null, StatusType.Client, true));
    }

    /// <summary>
    /// Returns an empty list when the view has no cached handler or the handler returns null,
    /// without calling the commit-action service.
    /// </summary>
    public async Task<List<string>> GetPreCommitActions(IView deviceView, SystemId systemId)
    {
      List<string> preCommitActions = new List<string>();

      if (_modifiedVariableListHandlerDictionary.TryGetValue(deviceView.BrowsePath, out Tuple<ModifiedVariableListHandler, ModifiedVariableListInstanceCount> modifiedVariableListHandler))
      {
        var results = modifiedVariableListHandler.Item1.GetModifiedParameterList();

        if (results != null)
        {
          List<Task> tasks = new List<Task>();
          List<string> preCommits = new List<string>();
          foreach (var result in results)
          {
            // One Task.Run per modified parameter reads its "Name" attribute concurrently. For
            // example, with three modified parameters where one name read fails, two names reach
            // the service and one error is logged.
            tasks.Add(Task.Run(() =>
            {
              var paramNameResult = result.Data.GetAttribute("Name");
              if (paramNameResult.Status.IsSuccessful)
              {
                // List<T> is not thread-safe, so the tasks serialize their adds. Names end up in
                // task-completion order, not the order of the modified list.
                lock (preCommits)
                {
                  preCommits.Add((string)paramNameResult.Data.Value);
                }
              }
              else
              {
                DeviceModelAdministratorLogEntry log = new DeviceModelAdministratorLogEntry("Failed to get the parameter name attribute for Pre Commit Actions.", new List<string> { "GetPreCommitActions" }, TraceEventType.Error)
                {
                  ExtendedProperties = { { "Status", paramNameResult.Status } }
                };

                _logger.Log(log);
              }
            }));
          }

          // All name reads must finish before the list is passed to the service, or some names
          // would be missed.
          await Task.WhenAll(tasks);


          preCommitActions = await _prePostCommitActionService.GetPreCommitActions(preCommits, systemId);
        }
      }

      return preCommitActions;
    }

    /// <summary>
    /// Identical flow to GetPreCommitActions, but the names go to the post-commit query. The same
    /// empty-list fallback and per-name concurrency apply.
    /// </summary>
    public async Task<List<string>> GetPostCommitActions(IView deviceView, SystemId systemId)
    {
      List<string> postCommitActions = new List<string>();

      if (_modifiedVariableListHandlerDictionary.TryGetValue(deviceView.BrowsePath, out Tuple<ModifiedVariableListHandler, ModifiedVariableListInstanceCount> modifiedVariableListHandler))
      {
        var results = modifiedVariableListHandler.Item1.GetModifiedParameterList();

        if (results != null)
        {
          List<Task> tasks = new List<Task>();
          List<string> postCommits = new List<string>();

          foreach (var result in results)
          {
            tasks.Add(Task.Run(() =>
            {
              var paramNameResult = result.Data.GetAttribute("Name");
              if (paramNameResult.Status.IsSuccessful)
              {
                lock (postCommits)
                {
                  postCommits.Add((string)paramNameResult.Data.Value);
                }
              }
              else
              {
                DeviceModelAdministratorLogEntry log = new DeviceModelAdministratorLogEntry("Failed to get the parameter name attribute for Post Commit Actions.", new List<string> { "GetPostCommitActions" }, TraceEventType.Error)
                {
                  ExtendedProperties = { { "Status", paramNameResult.Status } }
                };

                _logger.Log(log);
              }
            }));
          }

          await Task.WhenAll(tasks);

          postCommitActions = await _prePostCommitActionService.GetPostCommitActions(postCommits, systemId);
        }
      }

      return postCommitActions;
    }

    /// <summary>
    /// Reads the icon in two steps, calling GetDeviceIcon and then the image's "ImageData"
    /// attribute, whose value must be an ImageData. Only bytes from that path are cached. Any
    /// failed step returns null and leaves nothing cached, so the next call reads the device again.
    /// </summary>
    public async Task<byte[]> GetDeviceIconAsync(IView deviceView)
    {
      StringBuilder sb = new StringBuilder();
      int counter = 0;
      string key = deviceView.Id.ToString();
      sb.Append($"{++counter}. Key Identifier: {key}.\n");

      if (deviceView == null)
      {
        throw new ArgumentNullException(nameof(deviceView));
      }

      byte[] deviceIconBytes = null;
      SingleResult<IImage> deviceIcon = null;
      SingleResult<AttributeValue> image = null;
      Stopwatch sw = null;

      try
      {
        // The cache key is the view Id's string form, not its BrowsePath as the subscription cache
        // uses.
        if (!_deviceIconBytesDictionary.ContainsKey(deviceView.Id.ToString()))
        {
          sb.Append($"{++counter}. Getting device icon.\n");
          sw = new Stopwatch();
          sw.Start();

          deviceIcon = deviceView.GetDeviceIcon();

          sw.Stop();
          sb.Append($"{++counter}. Getting device icon completed after {sw.ElapsedMilliseconds}ms.\n");

          if (deviceIcon != null && deviceIcon.Data != null && deviceIcon.Status.IsSuccessful)
          {
            sb.Append($"{++counter}. Read DeviceIcon status is successful. Will now read the ImageData.\n");

            // Restart resets the elapsed time, so the second timing covers only the attribute
            // read.
            sw.Restart();
            image = deviceIcon.Data.GetAttribute("ImageData");
            sw.Stop();
            sb.Append($"{++counter}. Reading Image Data completed after {sw.ElapsedMilliseconds}ms.\n");

            if (image != null && image.Data != null && image.Status.IsSuccessful)
            {
              sb.Append($"{++counter}. Reading DeviceIcon ImageData status is successful. Will now cache it to the dictionary. \n");
              // A value that is not an ImageData gives null here, and then nothing is returned or
              // cached.
              var imageData = image.Data.Value as ImageData;

              if (imageData != null)
              {
                deviceIconBytes = imageData.Data;
                _deviceIconBytesDictionary.TryAdd(deviceView.Id.ToString(), deviceIconBytes);
              }
            }
            else
            {
              sb.Append($"{++counter}. Reading DeviceIcon ImageData is NOT successful. \n");
            }
          }
          else
          {
            sb.Append($"{++counter}. Reading DeviceIcon is NOT successful. \n");
          }
        }
        else
        {
          sb.Append($"{++counter}. No need to re-read device icon. Will return its cached value.\n");

          deviceIconBytes = _deviceIconBytesDictionary[deviceView.Id.ToString()];
        }
      }
      catch (Exception e)
      {
        // Exceptions are logged and swallowed, and the method returns whatever bytes were set
        // before the failure, which is null on every path that threw.
        DeviceModelAdministratorLogEntry log = new DeviceModelAdministratorLogEntry("An error was encountered while getting device icon for " + key + ".", new List<string> { "GetDeviceIcon" }, TraceEventType.Error)
        {
          ExtendedProperties = { { "Error", e } }
        };

        _logger.Log(log);
      }
      finally
      {
        // Both the icon status and the image status are attached when those reads happened, so a
        // failure can be traced to the step that caused it.
        DeviceModelAdministratorLogEntry logEntry = new DeviceModelAdministratorLogEntry(sb, new List<string> { "GetDeviceIcon" }, TraceEventType.Information);

        if (deviceIcon != null)
        {
          logEntry.ExtendedProperties.Add("DeviceIconStatus", deviceIcon.Status);
        }

        if (image != null)
        {
          logEntry.ExtendedProperties.Add("ImageStatus", image.Status);
        }

        _logger.Log(logEntry);
      }

      return await Task.FromResult(deviceIconBytes);
    }
    #endregion


    #region Private methods

    /// <summary>
    /// A null BrowsePath maps to the empty string, so every access control without a browse path
    /// shares one entry in the lock and edit-mode caches.
    /// </summary>
    private string GetKey(IAccessControl accessControl)
    {
      return accessControl.BrowsePath ?? "";
    }

    #endregion


    #region Disposing logic

    public void Dispose()
    {
      Dispose(true);

    }

    /// <summary>
    /// Only disposing == true queues the cleanup; false just marks the instance disposed. The
    /// cleanup runs on a thread-pool task, so Dispose returns, and _disposed is set, before any
    /// device has been released.
    /// </summary>
    public void Dispose(Boolean disposing)
    {
      if (!_disposed)
      {
        if (disposing)
        {
          Task.Run(() =>
          {
            int i = 0;
            StringBuilder sb = new StringBuilder();

            try
            {
              sb.Append(string.Format("{0}. Disposing _modifiedVariableListHandlerDictionary. Count: {1}\n", ++i,
                _modifiedVariableListHandlerDictionary.Count));
              // ToList snapshots the values, so the loop is not affected by concurrent changes to
              // the dictionary. Handlers are disposed directly, whatever their subscriber counts.
              foreach (var ditem in _modifiedVariableListHandlerDictionary.Values.ToList())
              {
                ditem.Item1.Dispose();
              }

              _modifiedVariableListHandlerDictionary.Clear();

              sb.Append(string.Format("{0}. Disposing _enterEditedDevicesDictionary. Count: {1}\n", ++i,
                _enterEditedDevicesDictionary.Count));
              foreach (var nitem in _enterEditedDevicesDictionary.Values.ToList())
              {
                // AbortEditMode finishes synchronously, because it awaits only completed tasks.
                // Each abort therefore sees its cache entry before the Clear below runs, and its
                // returned task is handed to FireAndForget instead of being awaited.
                AbortEditMode(nitem.Item1).FireAndForget();
              }

              // Clear drops any entry whose abort failed and kept it, so those devices are not
              // retried.
              _enterEditedDevicesDictionary.Clear();

              sb.Append(string.Format("{0}. Disposing _lockedDevicesDictionary. Count: {1}\n", ++i,
                _lockedDevicesDictionary.Count));
              foreach (var litem in _lockedDevicesDictionary.Values.ToList())
              {
                // Locks are released last, after edit sessions are aborted. Each ExitLock also
                // finishes synchronously before the Clear that follows.
                ExitLock(litem.Item1).FireAndForget();
              }

              _lockedDevicesDictionary.Clear();
            }
            catch (Exception ex)
            {
              // An exception stops the remaining teardown steps; the steps already done are still
              // logged by the finally block.
              DeviceModelAdministratorLogEntry log = new DeviceModelAdministratorLogEntry("An error was encountered while disposing items in DeviceModelAdministrator", new List<string> { "Dispose" }, TraceEventType.Error)
              {
                ExtendedProperties = { { "Error", ex } }
              };

              _logger.Log(log);
            }
            finally
            {
              DeviceModelAdministratorLogEntry logEntry = new DeviceModelAdministratorLogEntry(sb.ToString(), new List<string>() { "Dispose" }, TraceEventType.Information);
              _logger.Log(logEntry);
            }

          });

        }

        _disposed = true;
        // Note disposing has been done.

      }
    }

    #endregion
  }
}
