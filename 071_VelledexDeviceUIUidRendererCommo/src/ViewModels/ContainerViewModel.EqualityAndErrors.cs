/*
 * Gives container view models their value equality, forwards parameter-change notifications, and
 * merges error states reported by child items. Children report through OnErrorNotify, which stores
 * each child's states other than NoError in _errorDictionary under _errorDictionaryLock.
 * SetErrorState changes the container's own state instead. Both paths end in
 * UpdateAndNotifyErrorCallback, which adds the own state, removes repeats into _controllerErrors
 * and hands that list to ErrorCallback, so errors travel from child to parent container.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.DeviceUI.UidRenderer.Common.Helpers;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using SciChart.Charting.Model.ChartSeries;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
  public abstract partial class ContainerViewModel : ItemViewModel, IContainerViewModel
  {
    #region Equality

    /// <summary>
    /// XORs the NodeId hash, when there is one, with the instance's identity hash from
    /// RuntimeHelpers, so the result depends on the object reference as well as on NodeId.
    /// </summary>
    public override int GetHashCode()
    {
      var result = 0;

      if (NodeId != null)
      {
        result ^= this.NodeId.GetHashCode();
      }

      result ^= RuntimeHelpers.GetHashCode(this);

      return result;
    }

    /// <summary>
    /// The same reference, including two nulls, is equal, and a single null is not. NodeId is
    /// compared only when both sides have one. Visibility and Validity must then match before the
    /// item lists are looked at.
    /// </summary>
    public static bool operator ==(ContainerViewModel containerViewModel1, ContainerViewModel containerViewModel2)
    {
      if (ReferenceEquals(containerViewModel1, containerViewModel2))
      {
        return true;
      }

      if (ReferenceEquals(containerViewModel1, null))
      {
        return false;
      }

      if (ReferenceEquals(containerViewModel2, null))
      {
        return false;
      }

      if (containerViewModel1.NodeId != null && containerViewModel2.NodeId != null)
      {
        if (!containerViewModel1.NodeId.Equals(containerViewModel2.NodeId))
        {
          return false;
        }
      }

      var visibility = containerViewModel1.Visibility;
      if (!visibility.Equals(containerViewModel2.Visibility))
      {
        return false;
      }

      var validity = containerViewModel1.Validity;
      if (!validity.Equals(containerViewModel2.Validity))
      {
        return false;
      }

      if (containerViewModel1.ItemList == null || containerViewModel1.ItemList.Count <= 0)
      {
        return true;
      }

      if (containerViewModel2.ItemList == null || containerViewModel2.ItemList.Count <= 0)
      {
        return true;
      }

      return containerViewModel1.ItemList.Equals(containerViewModel2.ItemList);
    }

    /// <summary>
    /// Defined as the negation of ==, so it keeps the same null and NodeId rules.
    /// </summary>
    public static bool operator !=(ContainerViewModel containerViewModel1, ContainerViewModel containerViewModel2)
    {
      return !(containerViewModel1 == containerViewModel2);
    }

    #endregion

    #region Notification

    /// <summary>
    /// Forwards to ParameterChangeNotificationCallback when one is set; with no callback the
    /// notification is dropped.
    /// </summary>
    public virtual void Notify(IParameterViewModel parameterViewModel, bool isEditInProgress)
    {
      if (ParameterChangeNotificationCallback != null)
      {
        ParameterChangeNotificationCallback.Notify(parameterViewModel, isEditInProgress);
      }
    }

    #endregion

    #region Error Handling

    /// <summary>
    /// Setting None sends an empty list and so clears the errors reported upward; any other state
    /// sends the children's tracked errors with the new state merged in, so a replaced own state is dropped.
    /// </summary>
    public override void SetErrorState(ErrorState errorState, bool willNotify = true)
    {
      ErrorState = errorState;

      List<ErrorState> states;
      if (ErrorState == ErrorState.NoError)
      {
        states = new List<ErrorState>();
      }
      else
      {
        // Flattens every child's stored list into one new list while holding the same lock that
        // OnErrorNotify takes, so the dictionary is not read while it is being changed.
        lock (_errorDictionaryLock)
        {
          states = _errorDictionary.Values.SelectMany(childStates => childStates).ToList();
        }
      }

      UpdateAndNotifyErrorCallback(states);
    }

    /// <summary>
    /// Throws ArgumentException when s is not an IItemViewModel, because that instance is the
    /// dictionary key for the child's errors.
    /// </summary>
    public override void OnErrorNotify<T>(IEnumerable<ErrorState> errorStates, T s)
    {
      var sourceItemViewModel = s as IItemViewModel;
      if (sourceItemViewModel == null)
      {
        throw new ArgumentException("s is not of type IItemViewModel!");
      }

      // While a content publish is being processed, a report is ignored if its status tree holds
      // any data that IsPublishStatusData matches. Nothing is then logged, stored or passed up.
      if (IsProcessingContentPublish)
      {
        var statusData = ExtractStatusData(sourceItemViewModel.Status);
        if (statusData.Find(IsPublishStatusData) != null)
        {
          return;
        }
      }

      var message = new StringBuilder();
      message.Append(string.Format("\"{0} - {1} - NodeId: {2}\" Container was notified with an error. Will bubble up error through callback.", this.GetType().Name, Label, NodeId));

      if (errorStates != null)
      {
        message.Append("\nErrorStates: \n\n");
        foreach (var errorState in errorStates.ToList())
        {
          message.Append(string.Format("\n{0}", errorState));
        }
      }

      var logEntry = new UidRendererLogEntry(message.ToString(), new List<string> { "OnErrorNotify" }, TraceEventType.Error);
      logEntry.ExtendedProperties.Add("SourceStatus", sourceItemViewModel.Status);
      Logger.Log(logEntry);

      lock (_errorDictionaryLock)
      {
        var states = errorStates != null ? errorStates.ToList() : new List<ErrorState>();

        // Removing NoError means a child that reports only NoError has its entry cleared, just as
        // with a null or empty report.
        if (states.Contains(ErrorState.NoError))
        {
          states.Remove(ErrorState.NoError);
        }

        // Replaces the child's entry, for example child A reporting [E1] and later [] first stores
        // [E1] and then removes A, so E1 drops out of the list sent upward.
        if (states.Count <= 0)
        {
          if (_errorDictionary.ContainsKey(sourceItemViewModel))
          {
            _errorDictionary.Remove(sourceItemViewModel);
          }
        }
        else
        {
          if (!_errorDictionary.ContainsKey(sourceItemViewModel))
          {
            _errorDictionary.Add(sourceItemViewModel, states);
          }
          else
          {
            // The list already held in the dictionary is refilled in place rather than replaced by
            // a new instance.
            _errorDictionary[sourceItemViewModel].Clear();
            _errorDictionary[sourceItemViewModel].AddRange(states);
          }
        }

        var allErrorStates = new List<ErrorState>();

        foreach (var errorState in _errorDictionary.Values)
        {
          allErrorStates.AddRange(errorState);
        }

        // The upward callback is raised while the lock is still held.
        UpdateAndNotifyErrorCallback(allErrorStates);
      }
    }

    /// <summary>
    /// Collects StatusData depth-first, a parent before its inner statuses, and adds it even when
    /// it is null. A status with two inner statuses that have none of their own gives three
    /// entries. sourceStatus must not be null.
    /// </summary>
    protected List<object> ExtractStatusData(Status sourceStatus)
    {
      var result = new List<object>();
      result.Add(sourceStatus.StatusData);

      if (sourceStatus.InnerStatuses != null)
      {
        if (sourceStatus.InnerStatuses.Any())
        {
          foreach (var innerStatus in sourceStatus.InnerStatuses)
          {
            result.AddRange(ExtractStatusData(innerStatus));
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Updates error related properties
    /// and raises the error callback as necessary.
    /// </summary>
    /// <param name="errorStates">
    /// The error states.
    /// </param>
    private void UpdateAndNotifyErrorCallback(List<ErrorState> errorStates)
    {
      // Changes the caller's list by adding the container's own state. Distinct then removes
      // repeats, so children [A, B, A] with own state C give [A, B, C].
      if (ErrorState != ErrorState.NoError)
      {
        errorStates.Add(ErrorState);
      }

      // The list is cleared before _controllerErrors is reassigned, so any holder of the previous list instance
      // also sees it emptied.
      _controllerErrors.Clear();
      _controllerErrors = errorStates.Distinct().ToList();

      // With no ErrorCallback the result stays only in _controllerErrors, and a warning is logged
      // unless the container has been disposed.
      if (ErrorCallback != null)
      {
        ErrorCallback.OnErrorNotify(_controllerErrors, this);
        return;
      }

      if (!_isDisposed)
      {
        Logger.Log(new UidRendererLogEntry("ErrorCallback is null", new List<string> { "UpdateAndNotifyErrorCallback" }, TraceEventType.Warning));
      }
    }

    #endregion

    #region Exit Checking

    /// <summary>
    /// The can close.
    /// </summary>
    public virtual async Task<bool> CanClose()
    {
      // The base version always allows closing; derived containers can override this to refuse.
      return true;
    }

    /// <summary>
    /// The invoke exit actions.
    /// </summary>
    public async Task InvokeExitActions()
    {
    }

    #endregion
  }
}
