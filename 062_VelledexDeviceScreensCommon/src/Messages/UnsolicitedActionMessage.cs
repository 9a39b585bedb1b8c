namespace Velledex.DeviceScreens.Common.Messages
{
    #region Using Directives

    using Velledex.CCS.Common.Actions;
    using Velledex.DeviceScreens.Common.Interfaces;
    using Velledex.DeviceScreens.Common.ViewModels;
    using Velledex.DeviceScreens.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;
    using System.Diagnostics.CodeAnalysis;

    #endregion

    /// <summary>
    /// Allows an unsolicited UIP action to be handled by the SubWindow ViewModel.
    /// The source of UIP actions is typically the UidRenderer.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented", Justification = "Naming is enough")]
    public class UnsolicitedActionMessage : IUidActionMessage
    {
        #region Variables

        /// <summary>
        /// Value of <see cref="RendererBootstrapper" />
        /// </summary>
        private IRendererBootstrapper _RendererBootstrapper;

        /// <summary>
        /// Value of <see cref="SubWindowContent" />
        /// </summary>
        private IContent _SubWindowContent;

        /// <summary>
        /// Value of <see cref="ActionId" />
        /// </summary>
        private ActionId _ActionId;

        /// <summary>
        /// Value of <see cref="DeviceScreenUnsolicitedContentViewModel" />
        /// </summary>
        private UidActionContentViewModel _DeviceScreenUnsolicitedContentViewModel;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the renderer bootstrapper.
        /// </summary>
        /// <value>The renderer bootstrapper.</value>
        public IRendererBootstrapper RendererBootstrapper
        {
            // Public setter, so it can be replaced after the constructor has run, unlike ActionId
            // and the content view model.
            get { return _RendererBootstrapper; }
            set { _RendererBootstrapper = value; }
        }

        /// <summary>
        /// Gets or sets the sub window content.
        /// </summary>
        /// <value>The sub window content.</value>
        public IContent SubWindowContent
        {
            // Not assigned by the constructor and stays null until a caller sets it.
            get { return _SubWindowContent; }
            set { _SubWindowContent = value; }
        }

        /// <summary>
        /// Gets the action id.
        /// </summary>
        /// <value>The action id.</value>
        public ActionId ActionId
        {
            get { return _ActionId; }
            // Private setter: ActionId is fixed once the constructor has run.
            private set { _ActionId = value; }
        }

        /// <summary>
        /// Gets or sets the device screen unsolicited content view model.
        /// </summary>
        /// <value>The device screen unsolicited content view model.</value>
        public UidActionContentViewModel DeviceScreenUnsolicitedContentViewModel
        {
            get { return _DeviceScreenUnsolicitedContentViewModel; }
            // Private setter: it is fixed by the constructor, and its type is the concrete
            // UidActionContentViewModel rather than an interface.
            private set { _DeviceScreenUnsolicitedContentViewModel = value; }
        }
        #endregion

        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="UnsolicitedActionMessage"/> class.</summary>
        /// <param name="actionId">The action identifier.</param>
        /// <param name="bootstrapper">The renderer boot strapper.</param>
        /// <param name="deviceScreenUnsolicitedContentViewModel">The device screen unsolicited content view model.</param>
        public UnsolicitedActionMessage(ActionId actionId, IRendererBootstrapper bootstrapper, UidActionContentViewModel deviceScreenUnsolicitedContentViewModel)
        {
            // The arguments are stored as given, with no null checks, so null can reach the
            // receiver.
            this.RendererBootstrapper = bootstrapper;
            this.DeviceScreenUnsolicitedContentViewModel = deviceScreenUnsolicitedContentViewModel;
            this.ActionId = actionId;
        }
        #endregion
    }
}
