/*
 * A view-model for a table entry that opens a subwindow. It holds label, help, visibility and
 * validity values that raise change notifications. It launches the subwindow by passing its UID to
 * a callback that is assigned from outside. Publish updates Visibility for image UIDs, and
 * equality compares the four displayed values rather than the object reference.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.DeviceUI.UidRenderer.Common.Behaviors;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;
using Velledex.Utilities.Common.Command;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common
{
    public partial class TableItemSubwindow : ViewModels.ItemViewModel, ISubWindowViewModel, IContainSubWindowCallback,
        ISubscribable, IItemBehavior, IEquatable<TableItemSubwindow>, IPublishing<PublishResult, SubscriptionGoneResult>
    {
        private string label = string.Empty;
        private bool _visibility;
        private bool _validity;
        private System.Windows.Input.ICommand launchCommand;
        private ISubWindowLaunchNotificationCallback subWindowLaunchNotificationCallback;
        private IUidBase _uidBase;
        private readonly IEventAggregator _eventAggregator;

        /// <summary>
        /// Starts as DefaultOnlineRendererBehavior in the constructor; UpdateBehavior replaces it.
        /// </summary>
        protected IRendererBehavior RendererBehavior;

        protected List<SubscriptionId> SubscriptionIdList = new List<SubscriptionId>();
        private string help = string.Empty;
        private readonly object _syncRoot = new object();

        public string Label
        {
            get => label;
            protected set => RaiseAndSetIfChanged(nameof(Label), ref label, value);
        }

        public string Help
        {
            get => help;
            protected set => RaiseAndSetIfChanged(nameof(Help), ref help, value);
        }


        public bool Visibility
        {
            get => _visibility;
            set => RaiseAndSetIfChanged(nameof(Visibility), ref _visibility, value);
        }

        public bool Validity
        {
            get => _validity;
            set => RaiseAndSetIfChanged(nameof(Validity), ref _validity, value);
        }

        public System.Windows.Input.ICommand LaunchCommand
        {
            get => launchCommand;
            private set => launchCommand = value;
        }

        public ISubWindowLaunchNotificationCallback SubWindowLaunchNotificationCallback
        {
            get => subWindowLaunchNotificationCallback;
            set => subWindowLaunchNotificationCallback = value;
        }


        public TableItemSubwindow(IUidBase uidBase, IEventAggregator eventAggregator, ILogger logger) : base(logger)
        {
            if (uidBase == null)
                throw new ArgumentNullException(nameof(uidBase));
            if (logger == null)
                throw new ArgumentNullException(nameof(logger));

            logger.Log(new LogEntry($"{GetType().Name}", TraceEventType.Information));
            _uidBase = uidBase;
            RendererBehavior = new DefaultOnlineRendererBehavior();
            _eventAggregator = eventAggregator;
            // Update runs only after _uidBase and RendererBehavior have been assigned.
            Update();
            // The command ignores its parameter: OnLaunch simply calls Launch.
            LaunchCommand = new RelayCommand(OnLaunch);
        }

        public void Launch()
        {
            try
            {
                // If no callback has been assigned, this call throws; the catch logs that like any
                // other failure, so Launch does not propagate exceptions to the command.
                SubWindowLaunchNotificationCallback.Invoke(_uidBase);
            }
            catch (Exception e)
            {
                Logger.Log(new LogEntry($"[{GetType().Name}] Launch Error: {e}", TraceEventType.Error));
            }
        }

        public void UpdateBehavior(IRendererBehavior rendererBehavior)
        {
            // The new behavior is stored as given, and nothing else is recomputed here.
            RendererBehavior = rendererBehavior;
        }


        /// <inheritdoc />
        public bool Equals(TableItemSubwindow tableItemSubwindow)
        {
            // Delegates to the == operator, so two separate instances with equal Label, Help,
            // Visibility and Validity compare equal, and a null argument gives false.
            return this == tableItemSubwindow;
        }

       

        /// <inheritdoc />
        public override bool Equals(object other)
        {
            // A value of any other type becomes null through the as cast, so the comparison
            // returns false.
            return Equals(other as TableItemSubwindow);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // XORs the hashes of the same four values that == compares, so equal instances hash
            // alike; a null string adds 0. With Visibility and Validity both true, their hashes (1
            // each) cancel to 0, which is the same result as when both are false.
            var result = 0;
            result ^= Label == null ? 0 : Label.GetHashCode();
            result ^= Help == null ? 0 : Help.GetHashCode();
            result ^= Validity.GetHashCode();
            result ^= Visibility.GetHashCode();
            return result;
        }

        /// <inheritdoc />
        public void Publish(PublishResult publishResult)
        {
            // All three conditions must hold: an image UID, a successful status, and the exact
            // attribute name "Visibility". The value is then cast to bool, so a non-bool value
            // throws here.
            if (_uidBase is IUidImage && publishResult.Status.IsSuccessful && publishResult.AttributeName == "Visibility")
            {
                Visibility = (bool) publishResult.AttributeValue;
            }
        }

        /// <inheritdoc />
        public void NotifySubscriptionGone(SubscriptionGoneResult subGoneResult)
        {
            
        }

        public static bool operator ==(TableItemSubwindow tableItemSubwindow1, TableItemSubwindow tableItemSubwindow2)
        {
            // Casting to object forces a reference comparison instead of recursing into this
            // operator; the same reference, or two nulls, returns true.
            if ((object) tableItemSubwindow1 == tableItemSubwindow2)
                return true;
            if ((object) tableItemSubwindow1 == null || (object) tableItemSubwindow2 == null)
                return false;
            // String == compares contents ordinally, so two null labels or helps count as equal.
            if (!(tableItemSubwindow1.Label == tableItemSubwindow2.Label && tableItemSubwindow1.Help == tableItemSubwindow2.Help))
                return false;
            // Once the texts match, the instances are equal only if both Visibility and Validity
            // also match.
            if (tableItemSubwindow1.Visibility == tableItemSubwindow2.Visibility)
                return tableItemSubwindow1.Validity == tableItemSubwindow2.Validity;
            return false;
        }

        public static bool operator !=(TableItemSubwindow tableItemSubwindow1, TableItemSubwindow tableItemSubwindow2)
        {
            // Defined as the exact negation of ==, so the two operators always agree.
            return !(tableItemSubwindow1 == tableItemSubwindow2);
        }

        private void OnLaunch(object obj)
        {
            Launch();
        }
    }
}
