namespace Velledex.DeviceScreens.Common.Messages
{
    #region Using Directives

    using Velledex.DeviceScreens.Interfaces;
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;

    #endregion

    /// <summary>
    /// Sends a notification to a ViewModel that a SubWindow is closing
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "Naming is enough")]
    public class SubWindowClosingMessage
    {
        #region Variables

        /// <summary>
        /// Value of <see cref="DeviceScreenContentViewModel" />
        /// </summary>
        private IContent _DeviceScreenContentViewModel;

        /// <summary>
        /// Value of <see cref="CancelEventArgs" />
        /// </summary>
        private CancelEventArgs _CancelEventArgs;

        /// <summary>
        /// Value of <see cref="AsyncResult" />
        /// </summary>
        private IAsyncResult _AsyncResult;

        /// <summary>
        /// Value of <see cref="UipId" />
        /// </summary>
        private string _uipId;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the device screen content view model.
        /// </summary>
        /// <value>The device screen content view model.</value>
        public IContent DeviceScreenContentViewModel
        {
            // The setter stores the reference as given, with no null check, so a receiver must
            // allow for a message sent without a content view model.
            get { return _DeviceScreenContentViewModel; }
            set { _DeviceScreenContentViewModel = value; }
        }

        /// <summary>
        /// Gets or sets the cancel event args.
        /// </summary>
        /// <value>The cancel event args.</value>
        public CancelEventArgs CancelEventArgs
        {
            // Shared by reference with the sender, so setting Cancel on it in a handler is visible
            // to whoever raised the closing event; replacing the instance here would break that
            // link.
            get { return _CancelEventArgs; }
            set { _CancelEventArgs = value; }
        }

        /// <summary>
        /// Gets or sets the async result.
        /// </summary>
        /// <value>The async result.</value>
        public IAsyncResult AsyncResult
        {
            // Never created here; stays null unless the sender supplies one.
            get { return _AsyncResult; }
            set { _AsyncResult = value; }
        }

        /// <summary>
        /// Gets or sets the unique identifier for the UIP screen instance that has been opened.
        /// </summary>
        /// <value>The unique identifier for the SubWindow instance.</value>
        public string UipId
        {
            // Matches the UipId given when the screen was opened, so a receiver can tell which
            // open instance is closing.
            get { return _uipId; }
            set { _uipId = value; }
        }

        #endregion
    }
}
