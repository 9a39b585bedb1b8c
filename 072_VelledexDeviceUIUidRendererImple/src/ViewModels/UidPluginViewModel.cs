/*
 * Presents one UID plugin as a bindable item whose label, help, UUID, validity and visibility come
 * from five facades over one shared aggregate attribute model, all loaded synchronously in the
 * constructor. Launching passes the parsed UUID and the label to the launch notification callback.
 * IsEnabled is recomputed on a queued work item whenever the view, the read-only flag or the
 * renderer behaviour changes. Visibility follows notifications from the visibility facade, applied
 * on a thread-pool task under a lock. Equality and hashing are keyed mainly on the Uuid attribute,
 * which is kept after disposal.
 */
namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;

    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Client.Interfaces.Results;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Common.Behaviors;
    using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using Velledex.Utilities.Common.Command;
    using Velledex.Utilities.Common.Interfaces;

    public sealed class UidPluginViewModel : ItemViewModel, IEquatable<UidPluginViewModel>, IUipLaunchCallback, IItemBehavior, IAttributeNotificationCallback
    {
        /// <summary>
        /// Serializes writes to Visibility made from the thread-pool tasks that Notify starts.
        /// </summary>
        private readonly object thisLock = new object();
        private readonly IUidPlugin uidPlugin;
        private IAttributeViewModel label;
        private IAttributeViewModel help;
        private IAttributeViewModel uuid;
        private IAttributeViewModel validity;
        private IAttributeViewModel visibilityFacade;
        private IUipLaunchNotificationCallback uipLaunchNotificationCallback;
        private ICommand launchCommand;
        private bool isEnabled;
        private bool visibility;
        /// <summary>
        /// Starts as the default online behaviour and is replaced only through UpdateBehavior, so
        /// ShouldEnableUipLaunch can read it without a null check.
        /// </summary>
        private IRendererBehavior rendererBehavior;
        private bool isDisposed;

        public IAttributeViewModel Label 
        { 
            get { return this.label; } 
            set { this.label = value; } 
        }

        public IAttributeViewModel Help
        {
            get { return this.help; }
            set { this.help = value; }
        }

        public IAttributeViewModel Uuid
        {
            get { return this.uuid; }
            set { this.uuid = value; }
        }

        public IAttributeViewModel Validity
        {
            get { return this.validity; }
            set { this.validity = value; }
        }

        public IAttributeViewModel VisibilityFacade
        {
            get { return this.visibilityFacade; }
            set { this.visibilityFacade = value; }
        }

        public IUipLaunchNotificationCallback UipLaunchNotificationCallback
        {
            get { return this.uipLaunchNotificationCallback; }
            set { this.uipLaunchNotificationCallback = value; }
        }

        public ICommand LaunchCommand
        {
            get { return this.launchCommand; }
            private set { this.launchCommand = value; }
        }

        public bool IsEnabled
        {
            get { return this.isEnabled; }
            // Raises a change notification only when the new value differs from the stored one.
            private set { this.RaiseAndSetIfChanged("IsEnabled", ref this.isEnabled, value); }
        }

        public bool Visibility
        {
            get { return this.visibility; }
            private set { this.RaiseAndSetIfChanged("Visibility", ref this.visibility, value); }
        }

        private bool ShouldEnableUipLaunch()
        {
            // Read-only takes priority: a read-only item stays disabled even when the behaviour
            // allows UIPs to run.
            if (this.IsReadOnly)
            {
                return false;
            }

            return this.rendererBehavior.ShouldAllowUipsToRun;
        }

        public UidPluginViewModel(IAttributeViewModelFactoryRegistry attributeFactoryRegistry, IUidBase uid, ILogger logger, IEventAggregator eventAggregator) : base(logger)
        {
            if(attributeFactoryRegistry == null)
            {
                throw new ArgumentNullException("attributeFactoryRegistry");
            }
            // The "as" cast yields null for a null uid as well, so a null uid fails here with an
            // ArgumentException rather than an ArgumentNullException.
            if(uid as IUidPlugin == null)
            {
                throw new ArgumentException("uid not of type IUidPlugin");
            }

            this.uidPlugin = uid as IUidPlugin;

            Logger.Log(new LogEntry(string.Format("{0}", GetType().Name), TraceEventType.Information));

            List<string> aggregateAttributes = new List<string> { "Label", "Help", "Uuid", "Validity", "Visibility" };
            // All five facades share this single aggregate, which is built over exactly the five
            // attribute names listed above.
            AggregateAttributeViewModel aggregateAttributeViewModel = new AggregateAttributeViewModel(this.uidPlugin, aggregateAttributes);
            AttributeViewModelFacade label = new AttributeViewModelFacade("Label", aggregateAttributeViewModel, logger, eventAggregator);
            AttributeViewModelFacade help = new AttributeViewModelFacade("Help", aggregateAttributeViewModel, logger, eventAggregator);
            AttributeViewModelFacade uuid = new AttributeViewModelFacade("Uuid", aggregateAttributeViewModel, logger, eventAggregator);
            AttributeViewModelFacade validity = new AttributeViewModelFacade("Validity", aggregateAttributeViewModel, logger, eventAggregator);
            AttributeViewModelFacade visibility = new AttributeViewModelFacade("Visibility", aggregateAttributeViewModel, logger, eventAggregator);

            Label = label;
            Help = help;
            Uuid = uuid;
            Validity = validity;
            VisibilityFacade = visibility;
            // Only the visibility facade reports back to this object; its notifications arrive
            // through Notify.
            VisibilityFacade.PropertyErrorNotificationCallback = this;
            rendererBehavior = new DefaultOnlineRendererBehavior();

            // Each load is awaited synchronously with Wait, so the constructor blocks until all
            // five attributes have data and Launch can read Uuid and Label straight away.
            Label.GetDataAsync(false).Wait();
            Help.GetDataAsync(false).Wait();
            Uuid.GetDataAsync(false).Wait();
            Validity.GetDataAsync(false).Wait();
            VisibilityFacade.GetDataAsync(false).Wait();

            // The command's parameter is ignored; executing the command just calls Launch.
            this.LaunchCommand = new RelayCommand(x => this.Launch());
        }

        public void Launch()
        {
            try
            {
                // Uuid data must be text that Guid.Parse accepts. A missing callback, null data or
                // a malformed value throws, and the catch below only logs the error, so a failed
                // launch does nothing visible.
                this.UipLaunchNotificationCallback.InvokeUip(Guid.Parse(this.Uuid.Data.ToString()), this.Label.Data.ToString());
            }
            catch (Exception e)
            {
                Logger.Log(new LogEntry(string.Format("[{0}] Error: {1}", this.GetType().Name, e), TraceEventType.Error));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (this.isDisposed)
            {
                return;
            }

            // When disposing is false, the managed attribute objects are left alone and only the
            // disposed flag is set.
            if (disposing)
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

                if (Validity != null)
                {
                    Validity.Dispose();
                    Validity = null;
                }

                // Uuid is disposed but kept, so GetHashCode and equality stay stable after disposal.
                if (Uuid != null)
                {
                    Uuid.Dispose();
                }

                if (VisibilityFacade != null)
                {
                    VisibilityFacade.Dispose();
                    VisibilityFacade = null;
                }

                // Dropping the callback and the command means Launch and bound buttons cannot
                // reach the host after disposal.
                UipLaunchNotificationCallback = null;
                this.LaunchCommand = null;
            }

            this.isDisposed = true;

            base.Dispose(disposing);
        }

        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // Only these two properties affect ShouldEnableUipLaunch, so other property changes
            // skip the recomputation.
            if (propertyName == "View" || propertyName == "IsReadOnly")
            {
                this.QueueWork(
                    null, 
                    (x) => { this.IsEnabled = this.ShouldEnableUipLaunch(); }, 
                    (x) => { });
            }
        }

        public override int GetHashCode()
        {
            // With a null Uuid the hash is 0. Otherwise XOR with 0 leaves Uuid's own hash
            // unchanged.
            int hashCode = 0;
            
            if (this.Uuid != null)
            {
                hashCode ^= this.Uuid.GetHashCode();
            }
            
            return hashCode;
        }

        public SingleResult<string> GetBookmark()
        {
            // No bookmark is produced; the result always wraps an empty string.
            return new SingleResult<string>(string.Empty);
        }

        public static bool operator ==(UidPluginViewModel uidPluginViewModel1, UidPluginViewModel uidPluginViewModel2)
        {
            if (Object.ReferenceEquals(uidPluginViewModel1, uidPluginViewModel2))
            {
                return true;
            }

            if (((object)uidPluginViewModel1 == null) || ((object)uidPluginViewModel2 == null))
            {
                return false;
            }

            bool areEqual = false;

            // Visibility is compared first, but only when both sides have visibility data;
            // otherwise areEqual stays false at this point.
            if (uidPluginViewModel1.VisibilityFacade != null && uidPluginViewModel1.VisibilityFacade.Data != null
                && uidPluginViewModel2.VisibilityFacade != null && uidPluginViewModel2.VisibilityFacade.Data != null)
            {
                areEqual = uidPluginViewModel1.VisibilityFacade.Data.Equals(uidPluginViewModel2.VisibilityFacade.Data);
            }

            // When both Uuids exist, their comparison replaces the visibility result. For example,
            // two items with equal Uuids compare equal even if one is visible and the other
            // hidden. The visibility result decides only when a Uuid is missing.
            if ((uidPluginViewModel1.Uuid != null) && (uidPluginViewModel2.Uuid != null))
            {
                areEqual = uidPluginViewModel1.Uuid.Equals(uidPluginViewModel2.Uuid);
            }

            return areEqual;
        }

        public static bool operator !=(UidPluginViewModel uidPluginViewModel1, UidPluginViewModel uidPluginViewModel2)
        {
            return !(uidPluginViewModel1 == uidPluginViewModel2);
        }

        public bool Equals(UidPluginViewModel uidPluginViewModel)
        {
            return this == uidPluginViewModel;
        }

        public override bool Equals(object other)
        {
            // A non-null object of another type casts to null, which makes the operator return
            // false.
            return Equals(other as UidPluginViewModel);
        }

        public void UpdateBehavior(IRendererBehavior rendererBehavior)
        {
            // The new behaviour takes effect for IsEnabled only after the queued work item runs.
            this.rendererBehavior = rendererBehavior;
            this.QueueWork(
                    null,
                    (x) => { this.IsEnabled = this.ShouldEnableUipLaunch(); },
                    (x) => {});
        }

        private Task UpdateVisibility(IAttributeViewModel attribute)
        {
            if (attribute == null)
            {
                throw new ArgumentNullException("attribute");
            }

            // A null value or one that is not a bool is ignored, so Visibility keeps its last
            // value.
            if(!(attribute.Data is bool))
            {
                return Task.CompletedTask;
            }

            lock(this.thisLock)
            {
                this.Visibility = (bool)attribute.Data;
            }

            return Task.CompletedTask;
        }
        
        public void Notify(IAttributeViewModel attribute)
        {
            if (attribute.Name == "Visibility")
            {
                // The update runs on a thread-pool task and is not awaited, so the Visibility
                // change notification is raised off the notifying thread, possibly after Notify
                // returns. Notifications for any other attribute name are ignored.
                Task.Run(async () => await this.UpdateVisibility(attribute));
            }
        }
    }
}
