namespace Velledex.DeviceScreens.Common.Messages
{
    #region Using Directives

    using Velledex.DeviceScreens.Interfaces;
    using System;
    using System.Diagnostics.CodeAnalysis;

    #endregion

    /// <summary>
    /// Sends a notification that the user wishes to close the SubWindow.
    /// The ViewModel can respond to the message and show appropriate view/dialog.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "Naming is enough")]
    public class TrySubWindowCloseMessage
    {
        #region Variables

        /// <summary>
        /// Value of <see cref="Content" />
        /// </summary>
        private ISubWindowContent _Content;

        /// <summary>
        /// Value of <see cref="AsyncResult" />
        /// </summary>
        private IAsyncResult _AsyncResult;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the content.
        /// </summary>
        /// <value>The content.</value>
        public ISubWindowContent Content
        {
            // Typed as ISubWindowContent, which is narrower than the IContent used by the closing
            // message.
            get { return _Content; }
            set { _Content = value; }
        }

        /// <summary>
        /// Gets or sets the async result.
        /// </summary>
        /// <value>The async result.</value>
        public IAsyncResult AsyncResult
        {
            // Null unless the sender sets it; the class itself never reads it.
            get { return _AsyncResult; }
            set { _AsyncResult = value; }
        }

        #endregion
    }
}
