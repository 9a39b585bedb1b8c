namespace Velledex.DeviceUI.UidRenderer.Common
{
    #region Usings

    using System;

    using Velledex.CCS.Client.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    #endregion

    /// <summary>
    /// Object that contains layout information.
    /// </summary>
    public abstract class LayoutContentInfo : ILayoutContentInfo
    {
        #region Properties

        /// <summary>
        /// Gets or sets the UID layout content.
        /// </summary>
        /// <value>
        /// The UID layout content.
        /// </value>
        public IUidContent UidContent { get; set; }

        /// <summary>
        /// Gets or sets the parameter change notification callback.
        /// </summary>
        /// <value>
        /// The parameter change notification callback.
        /// </value>
        public IParameterValueChangeNotificationCallback ParameterChangeNotificationCallback { get; set; }

        /// <summary>
        /// Gets or sets the item error callback.
        /// </summary>
        /// <value>
        /// The item error callback.
        /// </value>
        public IItemErrorCallback ItemErrorCallback { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LayoutContentInfo" /> class.
        /// </summary>
        /// <param name="uidLayoutContent">Content of the UID layout.</param>
        /// <param name="parameterChangeNotificationCallback">The parameter change notification callback.</param>
        /// <param name="itemErrorCallback">The item error callback.</param>
        /// <exception cref="System.ArgumentNullException">
        /// uidLayoutContent
        /// or
        /// itemErrorCallback
        /// </exception>
        protected LayoutContentInfo(
            IUidContent uidLayoutContent,
            IParameterValueChangeNotificationCallback parameterChangeNotificationCallback,
            IItemErrorCallback itemErrorCallback)
        {
            if (uidLayoutContent == null)
            {
                throw new ArgumentNullException("uidLayoutContent");
            }

            // The parameter change callback may be null, but the error callback may not. Code
            // reading ParameterChangeNotificationCallback must allow for null.
            if (itemErrorCallback == null)
            {
                throw new ArgumentNullException("itemErrorCallback");
            }

            // The setters are public, so these non-null checks hold only at construction. Later
            // assignments can still store null.
            this.UidContent = uidLayoutContent;
            this.ParameterChangeNotificationCallback = parameterChangeNotificationCallback;
            this.ItemErrorCallback = itemErrorCallback;
        }

        #endregion
    }
}
