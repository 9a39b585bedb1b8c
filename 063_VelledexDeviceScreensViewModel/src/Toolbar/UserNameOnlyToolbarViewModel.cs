using System;
using System.Collections.ObjectModel;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Common.ViewModels;

namespace Velledex.DeviceScreens.ViewModel.Toolbar
{
    /// <summary>
    /// Represents a View Model for a Post Login ribbon Screen. It provides the <see cref="IDeviceScreenToolBarViewModel"/>.
    /// </summary>
    public class UserNameOnlyToolbarViewModel : DeviceScreenBaseViewModel, IDeviceScreenToolBarViewModel
    {
        #region Public Properties

        /// <summary>
        /// Gets or Sets if Save and Cancel button should be shown
        /// </summary>
        public bool ShouldShowSaveCancelBtn { get { return _showSaveCancelBtn; } set { _showSaveCancelBtn = value; OnPropertyChanged("ShouldShowSaveCancelBtn"); } }

		#region Manu Items
		
        /// <summary>
		/// Get the Toolbar Items.
		/// </summary>
        public ObservableCollection<IDeviceScreenToolbarItemViewModel> Items

        {
            // Returns null until either the constructor receives menu items or a derived class
            // assigns Items.
            get
            {
                return _items;
            }

            set
            {
                // Raises a property change only when a different collection is assigned; changes
                // inside the same collection are reported by the ObservableCollection itself.
                RaiseAndSetIfChanged(() => Items, ref _items, value);
            }
        }
		
		#endregion

        /// <summary>
        /// Gets user context user;
        /// </summary>
        public IDeviceScreenUserContext UserContext { get { return _mUserContext; } set { _mUserContext = value; } }

        /// <summary>
        /// Gets user name to be displayed in the UI
        /// </summary>
        public String UserName { get { return _mUserName; } }
        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="UserNameOnlyToolbarViewModel"/> class. 
        /// Represents a View Model for a Post Login ribbon toolbar. The toolbar contains the <see cref="IDeviceScreenToolBarViewModel"/>.
        /// </summary>
        /// <param name="logger">
        /// A reference to a logger object implementing the <see cref="ILogger"/> interface.
        /// </param>
        /// <param name="errorHandler">
        /// A reference to the Error Handler (Provider) for all Device Screens.
        /// </param>
        /// <param name="userContext">
        /// The reference to the User Access Context.
        /// </param>
        /// <param name="menuItems">
        /// Contains the View Model of toolbar menu items
        /// </param>
        /// <exception cref="System.ArgumentNullException">
        /// <paramref name="userContext"/> is null.
        /// </exception>  
        /// <exception cref="System.ArgumentException">
        /// <paramref name="userContext"/> is not an <see cref="IDeviceScreenUserContext"/>.
        /// </exception>
        public UserNameOnlyToolbarViewModel(ILogger logger, IDeviceScreenErrorHandler errorHandler, IUserContext userContext, ObservableCollection<IDeviceScreenToolbarItemViewModel> menuItems = null)
            : base(logger, errorHandler)
        {
            if (null == userContext)
                throw new ArgumentNullException("userContext");

            // The user context has to be an IDeviceScreenUserContext, because the display name is
            // read from that interface.
            IDeviceScreenUserContext deviceScreenUserContext = userContext as IDeviceScreenUserContext;

            if (null == deviceScreenUserContext)
                throw new ArgumentException("Unexpected User Context");

            // The name is captured once at construction; UserName is read-only, so a later change
            // to the context's name does not reach this toolbar.
            _mUserName = deviceScreenUserContext.Name;

            // A null menuItems leaves Items unset so a derived class can fill it later.
            if (null != menuItems)
                this.Items = menuItems;

            // The Save and Cancel buttons start hidden; this assignment also raises a change
            // notification for that property.
            this.ShouldShowSaveCancelBtn = false;
        }
        #endregion

        #region Implementation

        private bool _showSaveCancelBtn;
        private ObservableCollection<IDeviceScreenToolbarItemViewModel> _items;
        /// <summary>
        /// This backing field is not filled from the constructor's userContext, so UserContext
        /// stays null until it is set explicitly.
        /// </summary>
        private IDeviceScreenUserContext _mUserContext;

        private readonly string _mUserName;


        #endregion
    }
}
