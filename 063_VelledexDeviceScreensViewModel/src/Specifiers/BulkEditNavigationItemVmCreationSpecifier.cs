using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceScreens.ViewModel.Specifiers
{
    /// <summary>
    /// Encapsulates the information required for the INavigationItemViewModelFactory to create a bulk edit page navigation item viewmodel.
    /// </summary>
    public class BulkEditNavigationItemVmCreationSpecifier : NavigationItemVmCreationSpecifier, IBulkEditNavigationItemVmCreationSpecifier
    {
        #region Fields

        /// <summary>
        /// Both fields are set only after the base constructor has validated its own arguments, so
        /// a bad base argument is reported before these are checked.
        /// </summary>
        private readonly IUidSpecifier _uidSpecifier;
        private readonly IParameterModelListProvider _parameterModelListProvider;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets the uid specifier.
        /// </summary>
        public IUidSpecifier UidSpecifier
        {
            get { return _uidSpecifier; }
        }

        /// <summary>
        /// Gets the parameter model list provider.
        /// </summary>
        public IParameterModelListProvider ParameterModelListProvider
        {
            get { return _parameterModelListProvider; }
        }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BulkEditNavigationItemVmCreationSpecifier"/> class.
        /// </summary>
        /// <param name="uidSpecifier">The uid specifier.</param>
        /// <param name="parameterModelListProvider">The parameter model list provider.</param>
        /// <param name="label">The label.</param>
        /// <param name="navigationItemPath">The navigation item path.</param>
        /// <param name="layoutFormat">The layout format.</param>
        /// <param name="uidLayout">The UID layout details.</param>
        /// <param name="navigationItemViewModelFactory">Service that creates view model modes for the sidebar menu and main output window</param>
        /// <param name="deviceScreenErrorHandler">Service for handling errors while parsing device screen, retrieving and building navigation items.</param>
        /// <param name="messenger">The DeviceUI messenger.</param>
        /// <param name="rootMenuLabel">The Parent menu.</param>
        /// <param name="rootMenu">The root menu.</param>
        /// <param name="saveCancelServices">The service providing the Save and Cancel functionality.</param>
        /// <param name="nodeModelHandler">The service providing the NodeModel scope functionality.</param>
        /// <param name="help">The help URL.</param>
        /// <param name="nodeId">The nodeId</param>
        public BulkEditNavigationItemVmCreationSpecifier(IUidSpecifier uidSpecifier, IParameterModelListProvider parameterModelListProvider, string label, string navigationItemPath, LayoutFormat layoutFormat, IUidLayout uidLayout, INavigationItemViewModelFactory navigationItemViewModelFactory, IDeviceScreenErrorHandler deviceScreenErrorHandler, IDeviceMessenger messenger, string rootMenuLabel, DeviceMenu rootMenu, ISaveCancelServices saveCancelServices, INodeModelHandler nodeModelHandler, string help, NodeId nodeId)
            : base(label, navigationItemPath, layoutFormat, uidLayout, navigationItemViewModelFactory, deviceScreenErrorHandler, messenger, rootMenuLabel, rootMenu, saveCancelServices, nodeModelHandler, help, nodeId)
        {
            // The base class never checks these two inputs, so a null here is caught only by this
            // subclass.
            if (uidSpecifier == null)
                throw new ArgumentNullException("uidSpecifier");

            if (parameterModelListProvider == null)
                throw new ArgumentNullException("parameterModelListProvider");

            // Both values are stored as given, and the getters return the same references.
            _uidSpecifier = uidSpecifier;
            _parameterModelListProvider = parameterModelListProvider;
        }

        #endregion Constructor
    }
}
