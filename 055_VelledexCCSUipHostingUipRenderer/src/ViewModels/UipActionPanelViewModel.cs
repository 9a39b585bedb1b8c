/*
 * Builds and rebuilds the list of action view models that a UI panel binds to, from the standard
 * and application-specific action sets of an actions model. The constructor registers one factory
 * per action item type and subscribes to both sets' change events. InitializeAsync turns each item
 * into a view model through those factories, collects them in a local collection and swaps that
 * collection in whole. Each change event reruns InitializeAsync, and Dispose clears the list and
 * removes the subscriptions. Every read or replacement of the collection reference, and every
 * subscription change, happens under one lock object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Threading;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Common;
using Velledex.CCS.UipHosting.UipRenderer.Factories;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Logging;
using Fdi;
using Fdi.Dtm.Ui;

// ReSharper disable once CheckNamespace
namespace Velledex.CCS.UipHosting.UipRenderer.ViewModels
{
  public class UipActionPanelViewModel : BaseViewModel, IUipActionPanelViewModel, IDisposable
  {
    private readonly IUipActionsModel _uipActionsModel;
    /// <summary>
    /// Guards the collection reference and the event subscriptions; Dispose takes the same lock.
    /// </summary>
    private readonly object _syncObject = new object();
    private readonly IUipErrorCallback _uipErrorCallback;
    private UipFastThreadSafeCollection<UipActionViewModel> _dtmUiActions;
    private readonly SystemId _systemId;
    private readonly IUipInstanceId _uipInstanceId;
    /// <summary>
    /// Maps an action item type to the factory that makes its view model, so InitializeAsync can
    /// look one up by item type.
    /// </summary>
    private readonly Dictionary<Type, IUipActionViewModelFactory> _translator = new Dictionary<Type, IUipActionViewModelFactory>();
    private readonly IUipErrorCodeMessageService _uipErrorCodeMessageService;

    /// <summary>
    /// Bound collection of action view models; InitializeAsync replaces it as a whole rather than
    /// editing it item by item.
    /// </summary>
    public UipFastThreadSafeCollection<UipActionViewModel> DtmUiActions
    {
      get
      {
        lock (_syncObject)
        {
          return _dtmUiActions;
        }
      }
      // Only the reference swap is locked, so the change notification is raised outside this
      // setter's own lock.
      set
      {
        lock (_syncObject)
        {
          _dtmUiActions = value;
        }

        OnPropertyChanged();
      }
    }

    /// <summary>
    /// The system id is stored without a null check, unlike the other references; the dispatcher
    /// and logger go to the base class.
    /// </summary>
    public UipActionPanelViewModel(IUipActionsModel uipActionsModel, SystemId systemId, IUipInstanceId uipInstanceId, IUipErrorCallback uipErrorCallback, Dispatcher dispatcher, ILogger logger, IUipErrorCodeMessageService uipErrorCodeMessageService) : base(dispatcher, logger)
    {
      if (uipActionsModel == null) throw new ArgumentNullException(nameof(uipActionsModel));
      if (uipInstanceId == null) throw new ArgumentNullException(nameof(uipInstanceId));
      if (uipErrorCallback == null) throw new ArgumentNullException(nameof(uipErrorCallback));
      if (uipErrorCodeMessageService == null) throw new ArgumentNullException(nameof(uipErrorCodeMessageService));

      // Set before the model is subscribed to, so a change event never finds the collection null.
      DtmUiActions = new UipFastThreadSafeCollection<UipActionViewModel>();
      _uipActionsModel = uipActionsModel;
      _uipErrorCallback = uipErrorCallback;
      _systemId = systemId;
      _uipInstanceId = uipInstanceId;
      _uipErrorCodeMessageService = uipErrorCodeMessageService;

      SetupUipActionViewModelFactory();

      // Subscribes only to the sets that exist now; Dispose repeats the same null checks when it
      // unsubscribes.
      lock (_syncObject)
      {
        if (_uipActionsModel.ApplicationSpecificActions != null)
        {
          _uipActionsModel.ApplicationSpecificActions.ApplicationSpecificActionItemSetChanged += ApplicationSpecificActionsOnApplicationSpecificActionItemSetChanged;
        }

        if (_uipActionsModel.StandardActions != null)
        {
          _uipActionsModel.StandardActions.StandardActionItemSetChanged += StandardActionsOnStandardActionItemSetChanged;
        }
      }
    }

    /// <summary>
    /// Exactly two entries are added; a lookup under any other type would throw
    /// KeyNotFoundException.
    /// </summary>
    private void SetupUipActionViewModelFactory()
    {
      _translator.Add(typeof(StandardActionItem), new StandardUipActionViewModelFactory(Dispatcher, Logger, _uipErrorCodeMessageService));
      _translator.Add(typeof(ApplicationSpecificActionItem), new ApplicationSpecificUipActionViewModelFactory(Dispatcher, Logger, _uipErrorCodeMessageService));
    }

    /// <summary>
    /// Runs synchronously and always returns a completed task holding true, even after logging a
    /// failure, so callers cannot use the result to detect errors.
    /// </summary>
    public Task<bool> InitializeAsync()
    {
      var logEntry = new UipRendererViewModelLogEntry("Generating DTM UI Actions... ", _systemId, _uipInstanceId.UipId, System.Diagnostics.TraceEventType.Information);
      Logger.Log(logEntry);

      try
      {
        // Empties the collection now bound, so the panel shows no actions until the rebuilt
        // collection is swapped in at the end.
        DtmUiActions.Clear();

        // Items are gathered here first, so the bound reference only ever changes to a finished
        // list.
        var localUipActions = new UipFastThreadSafeCollection<UipActionViewModel>();

        //DTM ApplicationSpecific Actions
        if (_uipActionsModel.ApplicationSpecificActions?.ApplicationSpecificActionItemSet != null)
        {
          logEntry = new UipRendererViewModelLogEntry($"ApplicationSpecificActionItemSet Count: {_uipActionsModel.ApplicationSpecificActions.ApplicationSpecificActionItemSet.Count}",
                                                      _systemId,
                                                      _uipInstanceId.UipId,
                                                      System.Diagnostics.TraceEventType.Information);
          Logger.Log(logEntry);

          foreach (var applicationSpecificItem in _uipActionsModel.ApplicationSpecificActions.ApplicationSpecificActionItemSet)
          {
            try
            {
              // A missing factory or a factory that returns another view model type throws here;
              // the per-item catch logs it and the loop goes on with the next item.
              var uipActionViewModel = (ApplicationSpecificUipActionViewModel)_translator[typeof(ApplicationSpecificActionItem)].Create(applicationSpecificItem, 
                                                                                                                                        _uipActionsModel.ApplicationSpecificActions, 
                                                                                                                                        _systemId, 
                                                                                                                                        _uipInstanceId, 
                                                                                                                                        _uipErrorCallback);
              // Application-specific actions are added before the standard ones, which sets the
              // order of the final list.
              localUipActions.AddItem(uipActionViewModel);

              logEntry = new UipRendererViewModelLogEntry($"Added ApplicationSpecific ActionItem [Id: {applicationSpecificItem?.ActionId}], " +
                                                          $"Label: {applicationSpecificItem?.Label}, " +
                                                          $"IsEnabled: {applicationSpecificItem?.Enabled}, " +
                                                          $"Description: {applicationSpecificItem?.Descriptor}]",
                                                          _systemId,
                                                          _uipInstanceId.UipId,
                                                          System.Diagnostics.TraceEventType.Information);
              Logger.Log(logEntry);
            }
            catch (Exception ex)
            {
              // Failures are logged with the item's details and the exception attached, and the
              // item is left out of the list.
              logEntry = new UipRendererViewModelLogEntry($"An exception occurred while try to add ActionItem [Id: {applicationSpecificItem?.ActionId}], " +
                                                          $"Label: {applicationSpecificItem?.Label}, " +
                                                          $"IsEnabled: {applicationSpecificItem?.Enabled}, " +
                                                          $"Description: {applicationSpecificItem?.Descriptor}]",
                                                          _systemId,
                                                          _uipInstanceId.UipId,
                                                          System.Diagnostics.TraceEventType.Error);
              logEntry.ExtendedProperties.Add("Exception", ex);
              Logger.Log(logEntry);
            }
          }
        }
        else
        {
          // A missing set is logged as an error, but building continues with the standard actions.
          logEntry = new UipRendererViewModelLogEntry("Unable to generate ApplicationSpecificActions, the property is null or not valid.", _systemId, _uipInstanceId.UipId, System.Diagnostics.TraceEventType.Error);
          Logger.Log(logEntry);
        }

        if (_uipActionsModel.StandardActions?.ActionItemSet != null)
        {
          logEntry = new UipRendererViewModelLogEntry($"StandardActions.ActionItemSet.Count: {_uipActionsModel.StandardActions.ActionItemSet.Count}", _systemId, _uipInstanceId.UipId, System.Diagnostics.TraceEventType.Information);
          Logger.Log(logEntry);

          foreach (var standardActionItem in _uipActionsModel.StandardActions.ActionItemSet)
          {
            try
            {
              var uipActionViewModel = (StandardUipActionViewModel)_translator[typeof(StandardActionItem)].Create(standardActionItem, _uipActionsModel.StandardActions, _systemId, _uipInstanceId, _uipErrorCallback);
              localUipActions.AddItem(uipActionViewModel);

              logEntry = new UipRendererViewModelLogEntry($"Added Standard ActionItem [Id: {standardActionItem?.ActionId}]", _systemId, _uipInstanceId.UipId, System.Diagnostics.TraceEventType.Information);
              Logger.Log(logEntry);

            }
            catch (Exception ex)
            {
              logEntry = new UipRendererViewModelLogEntry($"An exception occurred while try to add ActionItem [Id: {standardActionItem?.ActionId}]", _systemId, _uipInstanceId.UipId, System.Diagnostics.TraceEventType.Error);
              logEntry.ExtendedProperties.Add("Exception", ex);
              Logger.Log(logEntry);
            }
          }

          // An extra combined view model is appended only when the set holds both a Cancel and an
          // Ok item; for example, a set of Ok and Cancel yields the two per-item view models plus
          // this one, three entries in all.
          if (_uipActionsModel.StandardActions.ActionItemSet.Any(a => a.ActionId == StandardActionId.Cancel) &&
              _uipActionsModel.StandardActions.ActionItemSet.Any(a => a.ActionId == StandardActionId.Ok))
          {
            var standardOkUipActionViewModel = new StandardOkUipActionViewModel(_systemId, _uipInstanceId, _uipActionsModel.StandardActions, _uipErrorCallback, Dispatcher, Logger, _uipErrorCodeMessageService);
            localUipActions.AddItem(standardOkUipActionViewModel);
          }
        }
        else
        {
          logEntry = new UipRendererViewModelLogEntry("Unable to generate Standard Actions, the property is null or not valid.", _systemId, _uipInstanceId.UipId, System.Diagnostics.TraceEventType.Error);
          Logger.Log(logEntry);
        }

        // This lock wraps the setter's own lock on the same object; monitors are reentrant, so
        // this does not deadlock, and the change notification runs while this outer lock is held.
        lock (_syncObject)
        {
          DtmUiActions = localUipActions;
        }
      }
      catch (Exception exception)
      {
        // Failures outside the per-item loops end up here, and the bound collection then keeps
        // whatever state it had at that moment.
        logEntry = new UipRendererViewModelLogEntry("An exception occurred processing the Initialization method.", _systemId, _uipInstanceId.UipId, System.Diagnostics.TraceEventType.Error);
        logEntry.ExtendedProperties.Add("Exception", exception);
        Logger.Log(logEntry);
      }

      return Task.FromResult(true);
    }

    /// <summary>
    /// Async void event handler: nothing awaits it, so a second change can start a rebuild while an
    /// earlier one is still running.
    /// </summary>
    private async void StandardActionsOnStandardActionItemSetChanged(FdiList<StandardActionItem> standardActionItems)
    {
      // Dereferences the received list for its count before rebuilding; the rebuild itself reads
      // from the model, not from this argument.
      var logEntry = new UipRendererViewModelLogEntry($"StandardActionsOnStandardActionItemSetChanged triggered. New ApplicationSpecific ActionItem Count {standardActionItems.Count} ", _systemId, _uipInstanceId.UipId, System.Diagnostics.TraceEventType.Information);
      Logger.Log(logEntry);

      await InitializeAsync();
    }

    /// <summary>
    /// Takes the same rebuild path as the standard handler, after logging the size of the received
    /// list.
    /// </summary>
    private async void ApplicationSpecificActionsOnApplicationSpecificActionItemSetChanged(FdiList<ApplicationSpecificActionItem> applicationSpecificActionItems)
    {
      var logEntry = new UipRendererViewModelLogEntry($"CustomActionsOnApplicationSpecificActionItemSetChanged triggered. New Standard ctionItem Count {applicationSpecificActionItems.Count} ", _systemId, _uipInstanceId.UipId, System.Diagnostics.TraceEventType.Information);
      Logger.Log(logEntry);

      await InitializeAsync();
    }

    /// <summary>
    /// Only entry point into the disposal logic, and it always passes true.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
    }

    /// <summary>
    /// Private disposal helper; a false argument does nothing.
    /// </summary>
    private void Dispose(bool disposing)
    {
      if (!disposing)
      {
        return;
      }

      lock (_syncObject)
      {
        // Clears the current collection in place, so a view still bound to it sees it emptied.
        _dtmUiActions.Clear();

        // Unsubscribes only from sets that are present now, the same checks the constructor used
        // before subscribing.
        if (_uipActionsModel.ApplicationSpecificActions != null)
        {
          _uipActionsModel.ApplicationSpecificActions.ApplicationSpecificActionItemSetChanged -= ApplicationSpecificActionsOnApplicationSpecificActionItemSetChanged;
        }

        if (_uipActionsModel.StandardActions != null)
        {
          _uipActionsModel.StandardActions.StandardActionItemSetChanged -= StandardActionsOnStandardActionItemSetChanged;
        }
      }
    }
  }
}
