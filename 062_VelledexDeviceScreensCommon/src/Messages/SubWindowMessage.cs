namespace Velledex.DeviceScreens.Common.Messages
{
    #region Using Directives

    using Velledex.CCS.Client.Interfaces;
    using Velledex.DeviceScreens.Common.Interfaces;
    using Velledex.DeviceScreens.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using System;
    using System.Diagnostics.CodeAnalysis;

    #endregion

    /// <summary>
    /// Allows the SubWindow to be launched with specific content, depending on the
    /// launch item type
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "Naming is enough")]
    public class SubWindowMessage : CommonWindowMessage
    {
        #region Variables

        /// <summary>
        /// Value of <see cref="LaunchItemType" />
        /// </summary>
        private LaunchItemType _LaunchItemType;

        /// <summary>
        /// Value of <see cref="Uid" />
        /// </summary>
        private IUid _Uid;

        /// <summary>
        /// Value of <see cref="UidBase" />
        /// </summary>
        private IUidBase _UidBase;

        /// <summary>
        /// Value of <see cref="ParameterBase" />
        /// </summary>
        private IParameterBase _ParameterBase;

        /// <summary>
        /// Value of <see cref="UidEditDisplay" />
        /// </summary>
        private IUidEditDisplay _UidEditDisplay;

        /// <summary>
        /// Value of <see cref="RendererBootstrapper" />
        /// </summary>
        private IRendererBootstrapper _RendererBootstrapper;

        /// <summary>
        /// Value of <see cref="IsEditDisplayReadOnly" />
        /// </summary>
        private bool _IsEditDisplayReadOnly;

        /// <summary>
        /// Value of <see cref="AsyncResult" />
        /// </summary>
        private IAsyncResult _AsyncResult;

        /// <summary>
        /// Value of <see cref="OnlineSaveCancelServices" />
        /// </summary>
        private ISaveCancelServices _OnlineSaveCancelServices;

        /// <summary>
        /// Value of <see cref="OfflineSaveCancelServices" />
        /// </summary>
        private ISaveCancelServices _OfflineSaveCancelServices;

        /// <summary>
        /// Value of <see cref="MarkedForTransferParameterHostCallback" />
        /// </summary>
        private IIsMarkedForTransferParameterHostCallback _MarkedForTransferParameterHostCallback;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the type of the launch.
        /// </summary>
        /// <value>The type of the launch.</value>
        public LaunchItemType LaunchItemType
        {
            // Only stored here; which of the content properties below are filled in is left to the
            // sender, based on this value.
            get { return _LaunchItemType; }
            set { _LaunchItemType = value; }
        }

        /// <summary>
        /// Gets or sets the UID.
        /// </summary>
        /// <value>The UID.</value>
        public IUid Uid
        {
            // Uid, UidBase and ParameterBase are independent fields, and nothing here requires any
            // of them to be set, or only one.
            get { return _Uid; }
            set { _Uid = value; }
        }

        /// <summary>
        /// Gets or sets the UID base.
        /// </summary>
        /// <value>The UID base.</value>
        public IUidBase UidBase
        {
            get { return _UidBase; }
            set { _UidBase = value; }
        }

        /// <summary>
        /// Gets or sets the parameter base.
        /// </summary>
        /// <value>The parameter base.</value>
        public IParameterBase ParameterBase
        {
            get { return _ParameterBase; }
            set { _ParameterBase = value; }
        }

        /// <summary>
        /// Gets or sets the UID edit display.
        /// </summary>
        /// <value>The UID edit display.</value>
        public IUidEditDisplay UidEditDisplay
        {
            // Whether the display is editable comes from IsEditDisplayReadOnly, not from this
            // object.
            get { return _UidEditDisplay; }
            set { _UidEditDisplay = value; }
        }

        /// <summary>
        /// Gets or sets the renderer bootstrapper.
        /// </summary>
        /// <value>The renderer bootstrapper.</value>
        public IRendererBootstrapper RendererBootstrapper
        {
            get { return _RendererBootstrapper; }
            set { _RendererBootstrapper = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is read only.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is read only; otherwise, <c>false</c>.
        /// </value>
        public bool IsEditDisplayReadOnly
        {
            // Defaults to false, so a message that never sets it opens the edit display as
            // editable.
            get { return _IsEditDisplayReadOnly; }
            set { _IsEditDisplayReadOnly = value; }
        }

        /// <summary>
        /// Gets or sets the async result.
        /// </summary>
        /// <value>The async result.</value>
        public IAsyncResult AsyncResult
        {
            // Held only for the receiver to use; this class never completes or waits on it.
            get { return _AsyncResult; }
            set { _AsyncResult = value; }
        }

        /// <summary>
        /// Gets or sets the online save cancel services.
        /// </summary>
        /// <value>The online save cancel services.</value>
        public ISaveCancelServices OnlineSaveCancelServices
        {
            // The online and offline services are kept apart and may both be null; nothing here
            // decides between them.
            get { return _OnlineSaveCancelServices; }
            set { _OnlineSaveCancelServices = value; }
        }

        /// <summary>
        /// Gets or sets the offline save cancel services.
        /// </summary>
        /// <value>The offline save cancel services.</value>
        public ISaveCancelServices OfflineSaveCancelServices
        {
            get { return _OfflineSaveCancelServices; }
            set { _OfflineSaveCancelServices = value; }
        }

        /// <summary>
        /// Unlike the other properties it has no documentation comment; it is a plain get/set like
        /// the rest.
        /// </summary>
        public IIsMarkedForTransferParameterHostCallback MarkedForTransferParameterHostCallback
        {
            get { return _MarkedForTransferParameterHostCallback; }
            set { this._MarkedForTransferParameterHostCallback = value; }
        }

        #endregion
    }
}
