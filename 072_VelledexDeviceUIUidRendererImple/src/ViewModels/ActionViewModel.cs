using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Input;

using Velledex.DeviceUI.UidRenderer.Common.ViewModels;//AggregateAttributeViewModel, AttributeViewModelFacade
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.Utilities.Common.Command;
using Velledex.Utilities.Common.Interfaces;
using Velledex.CCS.Common.Actions;
using Velledex.DeviceUI.UidRenderer.Common.Events;
using Velledex.DeviceUI.UidRenderer.Common.Behaviors;
using Velledex.Utilities.Common;
using Velledex.CCS.Common.Status.Extensions;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels
{
   /// <summary>
   /// Holds the Label, Help and Visibility attributes of one action node. It is enabled only when
   /// the view is writable and the current behaviour allows user methods to run, and it passes
   /// launch requests to the action notification service.
   /// </summary>
   public class ActionViewModel : ItemViewModel, IActionViewModel, ISubWindowViewModel, IContainSubWindowCallback, ISubscribable,
      IActionStateNotification, IEquatable<ActionViewModel>, IAttributeNotificationCallback, IItemBehavior
   {
      #region Members
      private IUidAction uidAction;
      private readonly IActionNotificationService hostActionNotificationService;
      private readonly IEventAggregator eventAggregator;
      private ICommand launchCommand;
      private IAttributeViewModel visibilityFacade;
      private IAttributeViewModel label;
      private bool isEnabled;
      private IAttributeViewModel help;
      private bool visibility;
      private ISubWindowLaunchNotificationCallback subWindowLaunchNotificationCallback;
      protected IRendererBehavior RendererBehavior;
      private bool isDisposed;

      private readonly object launchLock = new object();
      private readonly object stateLock = new object();
      private readonly object visibilityLock = new object();
      #endregion

      #region C'tor/D'tor

      /// <summary>
      /// Initializes a new instance of the ActionViewModel class.
      /// </summary>
      /// <param name="uidModel">The backing UID object for this ActionViewModel</param>
      /// <param name="hostActionNotificationService">The service that invokes the action</param>
      /// <param name="logger">A ILogger instance, supplied through DI.</param>
      /// <param name="eventAggregator">The event aggregator used to publish subscription events</param>
      /// <exception cref="ArgumentNullException"><paramref name="uidModel"/> is null or not an action.</exception>
      /// <exception cref="ArgumentNullException"><paramref name="hostActionNotificationService"/> is null.</exception>
      public ActionViewModel(IUidBase uidModel, IActionNotificationService hostActionNotificationService, ILogger logger, IEventAggregator eventAggregator)
         : base(logger)
      {
         // Any model that is not an IUidAction is rejected with ArgumentNullException, not
         // ArgumentException, as the XML docs state.
         if (uidModel == null || !(uidModel is IUidAction))
            throw new ArgumentNullException(nameof(uidModel));
         if (hostActionNotificationService == null)
            throw new ArgumentNullException(nameof(hostActionNotificationService));

         this.uidAction = uidModel as IUidAction;
         this.hostActionNotificationService = hostActionNotificationService;
         this.RendererBehavior = new DefaultOnlineRendererBehavior();

         this.eventAggregator = eventAggregator;

         // All three facades share one aggregate built from these names. A facade name not in this
         // list would have no backing attribute.
         var attributeNames = new List<string>() { "Label", "Help", "Visibility" };
         var aggregate = new AggregateAttributeViewModel(uidModel as IBaseNode, attributeNames);
         this.Label = new AttributeViewModelFacade("Label", aggregate, logger, eventAggregator);
         this.Help = new AttributeViewModelFacade("Help", aggregate, logger, eventAggregator);
         var viewmodel = new AttributeViewModelFacade("Visibility", aggregate, logger, eventAggregator);
         this.VisibilityFacade = viewmodel;
         // Visibility changes reach this object through Notify, which is the only place the
         // Visibility property is updated from device data.
         VisibilityFacade.PropertyErrorNotificationCallback = this;

         object privateToken;
         // The state changes are locked on stateLock so they cannot interleave with subscription
         // or disposal, which take the same lock.
         lock ((privateToken = stateLock))
         {
            State = ItemState.Initializing;
         }

         // Blocks the constructing thread until each attribute has loaded, so Label, Help and
         // Visibility hold data before the state becomes Loaded. Calling this on a UI thread whose
         // context those tasks need could deadlock.
         Label.GetDataAsync(false).Wait();
         Help.GetDataAsync(false).Wait();
         VisibilityFacade.GetDataAsync(false).Wait();

         // The enable check runs as queued work rather than inline. IsEnabled can therefore still
         // be false for a moment after construction returns.
         this.QueueWork(null, doWork: checkEnableState, completedCallback: e => { });

         lock ((privateToken = stateLock))
         {
            State = ItemState.ReadyForSubscription;
         }

         // The command is created last, so a launch cannot be requested before the attributes and
         // state are set up.
         this.LaunchCommand = new RelayCommand(param => Launch());
      }
      #endregion

      #region Properties
      public ICommand LaunchCommand
      {
         get { return this.launchCommand; }
         private set 
         {
            if (this.launchCommand != value)
            {
               this.launchCommand = value;
            }
         }
      }
      public IAttributeViewModel VisibilityFacade
      {
         get { return this.visibilityFacade; }
         set
         {
            if (this.visibilityFacade != value)
            {
               this.visibilityFacade = value;
            }
         }
      }
      public IAttributeViewModel Label
      {
         get { return this.label; }
         private set { RaiseAndSetIfChanged<IAttributeViewModel>(nameof (Label), ref this.label, value); }
      }

      public bool IsEnabled
      {
         get { return isEnabled; }
         private set { RaiseAndSetIfChanged<bool>(nameof (IsEnabled), ref isEnabled, value); }
      }

      public IAttributeViewModel Help
      {
         get { return help; }
         private set
         {
            RaiseAndSetIfChanged<IAttributeViewModel>(nameof (Help), ref help, value);
         }
      }

      public bool Visibility
      {
         get { return visibility; }
         protected set { RaiseAndSetIfChanged<bool>(nameof (Visibility), ref visibility, value); }
      }

      public ISubWindowLaunchNotificationCallback SubWindowLaunchNotificationCallback
      {
         get { return subWindowLaunchNotificationCallback; }
         set { subWindowLaunchNotificationCallback = value; }
      }
      #endregion

      #region Public Methods

      /// <summary>
      /// This method is called when the action is launched.  This is the entry point 
      /// for the invocation of a user method.  In this method, we queue a request to the
      /// action service to invoke the user method.
      /// </summary>
      public void Launch()
      {
         try
         {
            object privateToken;
            // launchLock is also taken by Dispose when it clears uidAction, so a launch cannot see
            // the action half-disposed. The null check inside covers a launch issued after
            // disposal.
            lock ((privateToken = launchLock))
            {
               string target;
               if (this.uidAction == null)
                  return;

               // When there is no label data, the specifier is named with the fixed text
               // "Parameter".
               if (this.Label == null || this.Label.Data == null)
                  target = "Parameter";
               else target = Label.Data.ToString();
               var specifier = new UserInvokeActionSpecifier(target, new List<IUidAction>() { this.uidAction },
                                                               this, this.RendererBehavior);

               // The invoke runs on queued work. Launch returns before the service call completes,
               // and failures are only logged inside launch.
               QueueWork(specifier, doWork: launch, completedCallback: e => { });
            }
         }
         catch (Exception ex)
         {
            this.Logger.Log(new LogEntry($"[{this.GetType().Name}] Error: {ex}", TraceEventType.Error));
         }
      }

      void launch(DoWorkEventArgs e)
      {
         // The queued argument is a UserInvokeActionSpecifier. It reaches the service only if that
         // type converts to ClientInvokeActionSpecifier; otherwise the work does nothing.
         var clientSpecifier = e.Argument as ClientInvokeActionSpecifier;

         try
         {
            if (clientSpecifier == null)
               return;

            // EndInvokeActions blocks this worker until the invocation finishes. It does not block
            // the caller of Launch.
            hostActionNotificationService.EndInvokeActions(hostActionNotificationService.BeginInvokeActions(clientSpecifier, afterInvokingAction, null));
         }
         catch (Exception ex)
         {
            this.Logger.Log(new LogEntry($"An exception occurred while showing the Action View. Exception: {ex}", TraceEventType.Error));
         }
      }

      bool checkEnableState()
      {
         // A read-only view always disables launching, whatever the behaviour says.
         if (this.IsReadOnly)
         {
            return false;
         }

         return this.RendererBehavior.ShouldAllowUserMethodsToRun;
      }

      /// <summary>
      /// Initiate the action when it is put in a tree 
      /// </summary>
      /// <param name="callback">Method called when the method call completes</param>
      /// <param name="state">State passed to the callback method</param>
      /// <returns>IAsyncResult</returns>
      public IAsyncResult BeginInitiateSubscription(AsyncCallback callback, object state)
      {
         var asyncResult = new AsyncResult<Status>(callback, state);
         object privateToken;
         lock ((privateToken = stateLock))
         {
            // A Loaded item outside the database view passes through Subscribing to Active. A
            // database-view item goes straight to Active from any state. Other states are left
            // unchanged.
            if (State == ItemState.ReadyForSubscription && View != ViewDataSource.Database)
            {
               State = ItemState.Subscribing;
               State = ItemState.Ready;
            }
            else if (View == ViewDataSource.Database)
            {
               State = ItemState.Ready;
            }
         }

         // No real subscription happens here; the result always completes synchronously with a
         // good status.
         asyncResult.SetAsCompleted(new Status(null, StatusType.Good, true), exception: null, completedSynchronously: true);
         return asyncResult;
      }

      /// <summary>
      /// Finish the action after Begin has been called.
      /// </summary>
      /// <param name="ar">result of Begin call</param>
      /// <returns>The status of the method call</returns>
      public Status EndInitiateSubscription(IAsyncResult ar)
      {
         Status result;

         try
         {
            // A failed or foreign result is swallowed, and a Status built with a false third
            // argument is returned instead of throwing.
            result = ((AsyncResult<Status>)ar).EndInvoke();
         }
         catch (Exception e)
         {
            // Ignore the exception since the Begin call wasn't successful.
            {
               result = new Status(null, StatusType.Good, false);
            }
         }

         return result;
      }

      /// <summary>
      /// Dispose is called to clean up any resources in this class
      /// </summary>
      /// <param name="disposing">Whether the call came from Dispose or the destructor</param>
      protected override void Dispose(bool disposing)
      {
         if (this.isDisposed)
            return;

         if (disposing)
         {
            object lockObj;

            // Label and Help are cleared under stateLock, so InitiateSubscriptionAsync does not
            // read them while they are being disposed.
            lock ((lockObj = stateLock))
            {
               if (Label != null)
               {
                  Label.Dispose();
                  Label = null;
               }

               if (Help != null)
               {
                  Help.Dispose();
                  Help = null;
               }
            }

            // VisibilityFacade is disposed but not set to null, so operator == and subscription
            // can still read it after disposal.
            VisibilityFacade.Dispose();
            this.SubWindowLaunchNotificationCallback = null;

            lock ((lockObj = launchLock))
            {
               this.uidAction = null;
            }

            this.LaunchCommand = null;
         }
         // The flag is set even when disposing is false, so a later Dispose(true) returns early
         // and skips the managed cleanup.
         this.isDisposed = true;
         base.Dispose(disposing);
      }

      /// <summary>
      /// Compares ActionViewModel objects:
      /// </summary>
      /// <param name="actionViewModel">The ActionViewModel object to compare to this one</param>
      /// <returns>True if the compared properties of both ActionViewModels are equal; otherwise, false</returns>
      public bool Equals(ActionViewModel actionViewModel)
      {
         // Value equality is delegated to operator ==, so two distinct instances with equal
         // attribute data compare equal.
         return this == actionViewModel;
      }

      /// <summary>
      /// Overrides the standard Equals method
      /// </summary>
      /// <param name="other">The other object to compare to this one</param>
      /// <returns>true if equal, false if not equal or not the correct type of object</returns>
      public override bool Equals(object other)
      {
         return Equals(other as ActionViewModel);
      }

      /// <summary>
      /// Computes hash function for the ActionViewModel class.
      /// </summary>
      /// <returns>The hash value</returns>
      public override int GetHashCode()
      {
         // The hash uses only Label and Help data. Equal objects share those values, so equal
         // objects get equal hashes. An item with neither value hashes to 0.
         int hashCode = 0;

         // The hash reads Label.Data, which can change later, so an item stored in a hash set may
         // not be found after its label updates.
         if ((Label != null) && (Label.Data != null))
            hashCode ^= Label.Data.GetHashCode();
         if ((Help != null) && (Help.Data != null))
            hashCode ^= Help.Data.GetHashCode();

         return (hashCode);
      }

      /// <summary>
      /// Callback for notification that one of the attributes has changed.
      /// We use this method to do additional "fixup" work when an attribute
      /// has changed (for example changing visibility).
      /// </summary>
      /// <param name="attribute">The attribute that changed</param>
      public void Notify(IAttributeViewModel attribute)
      {
         if (attribute.Name == "Visibility")
         {
            // The visibility update runs on a thread-pool task, so Visibility's property change is
            // raised off the calling thread.
            Task.Run(async () => await Visibility_PropertyErrorNotification(attribute));
         }
      }

      private Task Visibility_PropertyErrorNotification(IAttributeViewModel attribute)
      {
         if (attribute == null)
            throw new ArgumentNullException(nameof(attribute));
         object privateToken;
         // Data that is not a bool is ignored, and Visibility keeps its previous value.
         if ((attribute.Data is bool))
            lock ((privateToken = visibilityLock))
            {
               Visibility = (bool)attribute.Data;
            }

         return Task.CompletedTask;
      }

      private void afterInvokingAction(IAsyncResult asyncResult)
      { }

      public static bool operator ==(ActionViewModel actionViewModel1, ActionViewModel actionViewModel2)
      {
         if ((object)actionViewModel1 == (object)actionViewModel2) { return true; }
         if ((object)actionViewModel1 == null) { return false; }
         if ((object)actionViewModel2 == null) { return false; }

         // A missing label or label data on either side makes two distinct instances unequal, even
         // when everything else matches.
         if ((actionViewModel1.Label == null) || (actionViewModel2.Label == null))
            return false;
         if ((actionViewModel1.Label.Data == null) || (actionViewModel2.Label.Data == null))
            return false;
         bool isEqual = actionViewModel1.Label.Data.Equals(actionViewModel2.Label.Data);

         // Help and visibility data only count when present on both sides. If either side is
         // missing one, that attribute is not compared.
         if ((actionViewModel1.Help != null) && (actionViewModel2.Help != null) &&
             (actionViewModel1.Help.Data != null) && (actionViewModel2.Help.Data != null))
            isEqual = isEqual && actionViewModel1.Help.Data.Equals(actionViewModel2.Help.Data);

         if ((actionViewModel1.VisibilityFacade != null) && (actionViewModel2.VisibilityFacade != null) &&
             (actionViewModel1.VisibilityFacade.Data != null) && (actionViewModel2.VisibilityFacade.Data != null))
            isEqual = isEqual && actionViewModel1.VisibilityFacade.Data.Equals(actionViewModel2.VisibilityFacade.Data);

         return isEqual;
      }

      public static bool operator !=(ActionViewModel actionViewModel1, ActionViewModel actionViewModel2)
      {
         return (!(actionViewModel1 == actionViewModel2));
      }

      /// <summary>
      /// Update the state of the ActionViewModel in a table without attempting to access the device again.
      /// </summary>
      public void UpdateState(ActionId actionId, ActionStateEnum actionState, ActionTypeEnum actionType, object clientState)
      {
      }

      /// <summary>
      /// Called when a ViewModel property changes.  Update any dependent properties.
      /// </summary>
      /// <param name="propertyName">The name of the property that changed</param>
      protected override void OnPropertyChanged(string propertyName)
      {
         base.OnPropertyChanged(propertyName);

         switch(propertyName)
         {

            // A change to the view or the read-only flag can change the result of
            // checkEnableState, so IsEnabled is recomputed.
            case nameof(View):
               this.QueueWork(null, doWork: checkEnableState, completedCallback: (cb => { }));
               break;

            case nameof(IsReadOnly):
               this.QueueWork(null, doWork: checkEnableState, completedCallback: (cb => { }));
               break;
         }

      }

      public void UpdateBehavior(IRendererBehavior rendererBehavior)
      {
         this.RendererBehavior = rendererBehavior;
         // A new behaviour can allow or forbid user methods, so IsEnabled is recomputed against
         // it.
         this.QueueWork(null, doWork: checkEnableState, completedCallback: (e => { }));
      }

      public async Task<Status> InitiateSubscriptionAsync()
      {
         // Subscribe to all Value properties by awaiting all underlying
         // Subscribe tasks.
         // PropertyError events will come asynchrously and are watched through
         // their event
         var status = new Status(null, StatusType.Good);
         object privateToken;
         try
         {
            Dictionary<IAttributeViewModel, Task> tasks;

            lock ((privateToken = stateLock))
            {
               // Label is not subscribed. Only Help and Visibility receive live updates.
               tasks = new Dictionary<IAttributeViewModel, Task>();
               tasks.Add(this.Help, this.Help.SubscribeAsync());
               tasks.Add(this.VisibilityFacade, this.VisibilityFacade.SubscribeAsync());
            }

            // If either subscribe task fails, nothing is published, the state stays unchanged, and
            // a Status with a false third argument is returned.
            await Task.WhenAll(tasks.Values).ConfigureAwait(false);

            foreach (var t in tasks)
            {
               // Subscription tracking is published only for attributes that were given a
               // subscription id.
               if (t.Key.SubscriptionId != null)
               {
                  // The tag is built from Label's ToString, not from its data.
                  var subscribeItem = new TrackedSubscriptionItem(t.Key.SubscriptionId, new List<string> { $"ActionLabel:{this.Label}", $"AttributeName:{t.Key.Name}" });
                  this.eventAggregator.GetEvent<SubscribeEvent>().Publish(subscribeItem);
               }
            }

            lock ((privateToken = stateLock))
            {
               // The state passes through Subscribing before reaching Active, in two separate lock
               // sections, so another thread taking stateLock between them can observe
               // Subscribing.
               this.State = ItemState.Subscribing;
            }
            lock ((privateToken = stateLock))
            {
               this.State = ItemState.Ready;
            }
         }
         catch (Exception e0)
         {
            {
               status = new Status(null, StatusType.Good, false);
            }
         }

         return status;
      }

      public async Task<Status> UnsubscribeAsync()
      {
         var status = new Status(null, StatusType.Good);
         object privateToken;
         try
         {
            lock ((privateToken = stateLock))
            {
               // Unsubscribing only sets the state back to Loaded. It does not ask the attribute
               // facades to drop their subscriptions.
               this.State = ItemState.ReadyForSubscription;
            }
         }
         catch (Exception e0)
         {
            {
               status = new Status(null, StatusType.Good, false);
            }
         }

         return status;
      }
      #endregion
      #region Private Methods
      /// <summary>
      /// This is the queued-work form of the enable check. It writes the result to IsEnabled, which
      /// raises a change notification.
      /// </summary>
      void checkEnableState(DoWorkEventArgs e)
      {
         IsEnabled = checkEnableState();
      }
      #endregion
   }
}
