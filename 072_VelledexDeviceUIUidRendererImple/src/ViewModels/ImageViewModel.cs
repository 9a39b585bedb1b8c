/*
 * Wraps a UID image in five attribute facades that share one AggregateAttributeViewModel, so one
 * aggregate fetch in InitializeDataAsync loads all five names before each facade reads its own
 * value. The image becomes ReadyForSubscription only when picture data exists, and only then does
 * InitiateSubscriptionAsync subscribe the facades. Each facade reports to Notify, which re-reads
 * it on the thread pool and refreshes Label when it is the label facade. Launch reads the link at
 * click time and hands it to the sub-window callback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Command;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Implementations.ViewModels
{
    /// <summary>
    /// An image of the UID: its picture data, label and help, shown inline or as a link that
    /// opens the item the image links to.
    /// </summary>
    public class ImageViewModel : ItemViewModel, IImageViewModel
    {
        /// <summary>
        /// These names must match the names given to the facades in the constructor, because the
        /// aggregate fetches exactly this set.
        /// </summary>
        private static readonly List<string> AggregatedAttributes = new List<string> { "Label", "Help", "HasLink", "Validity", "ImageData" };

        private readonly IUidImage uidImage;
        private readonly AggregateAttributeViewModel aggregate;
        private string label = string.Empty;
        /// <summary>
        /// This flag makes a second Dispose call return at once, without reaching the base class
        /// again.
        /// </summary>
        private bool disposed;

        public ImageViewModel(IAttributeViewModelFactoryRegistry attributeViewModelFactoryRegistry, IUidBase uid, IActionNotificationService hostActionNotificationService,
            ISubWindowLaunchNotificationCallback subWindowLaunchNotificationCallback, ILogger logger, IEventAggregator eventAggregator)
            : base(logger)
        {
            uidImage = uid as IUidImage ?? throw new ArgumentException("uid not of type IUidImage");
            SubWindowLaunchNotificationCallback = subWindowLaunchNotificationCallback;
            aggregate = new AggregateAttributeViewModel(uidImage, AggregatedAttributes);
            LabelAttribute = new AttributeViewModelFacade("Label", aggregate, logger, eventAggregator);
            Help = new AttributeViewModelFacade("Help", aggregate, logger, eventAggregator);
            HasLink = new AttributeViewModelFacade("HasLink", aggregate, logger, eventAggregator);
            Validity = new AttributeViewModelFacade("Validity", aggregate, logger, eventAggregator);
            ImageData = new AttributeViewModelFacade("ImageData", aggregate, logger, eventAggregator);
            foreach (var attribute in Attributes)
            {
                // Every facade reports back to this view model; the reports arrive at Notify.
                attribute.PropertyErrorNotificationCallback = this;
            }

            // When the inline flag cannot be read, the image is treated as inline.
            IsInLineImage = ExtractData(uidImage.GetInline(), true);
            // The command has no can-execute check, so it always runs Launch.
            LaunchCommand = new RelayCommand(_ => Launch());
        }

        public string Label
        {
            get => label;
            set => RaiseAndSetIfChanged(nameof(Label), ref label, value);
        }

        public IAttributeViewModel Help { get; set; }

        public IAttributeViewModel HasLink { get; set; }

        public IAttributeViewModel Validity { get; set; }

        public IAttributeViewModel ImageData { get; set; }

        /// <summary>True for an image shown within the page; false for one shown as a link.</summary>
        public bool IsInLineImage { get; }

        public ICommand LaunchCommand { get; private set; }

        public ISubWindowLaunchNotificationCallback SubWindowLaunchNotificationCallback { get; set; }

        public IUipLaunchNotificationCallback UipLaunchNotificationCallback { get; set; }

        private IAttributeViewModel LabelAttribute { get; }

        /// <summary>
        /// A new array is built on each access, always in the same order; the label facade stays
        /// private and the view binds to the Label string instead.
        /// </summary>
        private IEnumerable<IAttributeViewModel> Attributes => new[] { LabelAttribute, Help, HasLink, Validity, ImageData };

        /// <summary>Opens the item the image links to; an image without a link opens nothing.</summary>
        public void Launch()
        {
            try
            {
                // The link is read anew on each launch; a link whose read failed, or a null link,
                // opens nothing.
                var link = uidImage.GetLink();
                if (link?.Status?.IsSuccessful == true && link.Data != null)
                {
                    SubWindowLaunchNotificationCallback?.Invoke(link.Data);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so the command never throws into the
                // view.
                Logger.Log(new LogEntry($"[{GetType().Name}] Error: {ex}", TraceEventType.Error));
            }
        }

        /// <summary>Reads the attributes; an image without picture data has no item to display.</summary>
        public async Task<Status> InitializeDataAsync()
        {
            State = ItemState.Initializing;
            // The aggregate is fetched first, so the facades then read from the values it already
            // loaded.
            await aggregate.GetAllDataAsync(false);
            await Task.WhenAll(Attributes.Select(attribute => attribute.GetDataAsync(false)));
            // A label that is not a string becomes empty.
            Label = LabelAttribute.Data as string ?? string.Empty;
            // Success is returned even when the state is NoItemToDisplay.
            State = ImageData.Data == null ? ItemState.NoItemToDisplay : ItemState.ReadyForSubscription;
            return new Status(null, StatusType.Success, true);
        }

        public async Task<Status> InitiateSubscriptionAsync()
        {
            // In any other state, such as NoItemToDisplay or Ready, nothing is subscribed and
            // Success is still returned.
            if (State == ItemState.ReadyForSubscription)
            {
                State = ItemState.Subscribing;
                await Task.WhenAll(Attributes.Select(attribute => attribute.SubscribeAsync()));
                State = ItemState.Ready;
            }

            return new Status(null, StatusType.Success, true);
        }

        public async Task<Status> UnsubscribeAsync()
        {
            // Every facade is unsubscribed whatever the current State.
            await Task.WhenAll(Attributes.Select(attribute => attribute.UnsubscribeAsync()));
            return new Status(null, StatusType.Success, true);
        }

        /// <summary>An attribute changed or reported an error: it is read again and the label follows.</summary>
        public void Notify(IAttributeViewModel attribute)
        {
            // The task is not awaited, so Notify returns at once and Label is set from a
            // thread-pool thread.
            Task.Run(async () =>
            {
                await attribute.GetDataAsync(true);
                if (ReferenceEquals(attribute, LabelAttribute))
                {
                    Label = LabelAttribute.Data as string ?? string.Empty;
                }
            });
        }

        protected override void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }

            if (disposing)
            {
                // On the thread pool the facades are unsubscribed, then disposed, and the
                // aggregate last; Dispose itself returns before this finishes.
                Task.Run(async () =>
                {
                    await UnsubscribeAsync();
                    foreach (var attribute in Attributes)
                    {
                        attribute.Dispose();
                    }

                    aggregate.Dispose();
                }).ConfigureAwait(false);
                // The command is dropped at once, while the facade cleanup may still be running.
                LaunchCommand = null;
            }

            disposed = true;
            base.Dispose(disposing);
        }
    }
}
