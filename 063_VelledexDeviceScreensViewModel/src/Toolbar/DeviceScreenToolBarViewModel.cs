 using System;
 using System.Collections.Generic;
 using System.Collections.ObjectModel;
 using System.Diagnostics;
 using System.Linq;
 using Velledex.CCS.Common.Contexts;
 using Velledex.CCS.Common.Data;
 using Velledex.CCS.Common.Logging.Interfaces;
 using Velledex.DeviceScreens.Common;
 using Velledex.DeviceScreens.Common.Interfaces;
 using Velledex.DeviceScreens.Common.Toolbar;
 using Velledex.DeviceScreens.Interfaces;
 using Velledex.Utilities.Common;
 using Velledex.Utilities.Common.Interfaces;
 
 namespace Velledex.DeviceScreens.ViewModel.Toolbar
 {
     /// <summary>
     /// Represents a View Model for a Device Screen's Toolbar. It provides the <see cref="IDeviceScreenToolBarViewModel"/>.
     /// </summary>
     public class DeviceScreenToolBarViewModel : UserNameOnlyToolbarViewModel
     {
         #region Private Members
         private IEventAggregator _eventAggregator;
         private SystemId _nodeSystemId;
         private bool _disposed;
         #endregion
 
         #region Constructor
 
         /// <summary>
         /// Initializes a new instance of the <see cref="DeviceScreenToolBarViewModel"/> class. 
         /// Represents a View Model for a Post Login ribbon toolbar. The toolbar contains the <see cref="IDeviceScreenToolBarViewModel"/>.
         /// </summary>
         /// <param name="toolbar">
         /// A reference to an <see cref="IDeviceScreenToolbar"/> that is used to construct
         /// the list of <see cref="IDeviceScreenToolbarItemViewModel"/>s that are displayed to the user.
         /// </param>
         /// <param name="logger">
         /// A reference to a logger object implementing the <see cref="ILogger"/> interface.
         /// </param>
         /// <param name="messenger">
         /// A reference to an implementation of the <see cref="IDeviceMessenger"/> interface for sending messages from child
         /// <see cref="IDeviceScreenToolbarItemViewModel"/>'s to their communicating parent.
         /// </param>
         /// <param name="errorHandler">
         /// A reference to the Error Handler (Provider) for all Device Screens.
         /// </param>
         /// <param name="viewDataSource">
         /// The source for for the View Data.
         /// </param>
         /// <param name="userContext">
         /// The reference to the User Access Context.
         /// </param>
         /// <param name="systemId">
         /// The ID of the Node to which the view model is attached.
         /// </param>
         /// <exception cref="System.ArgumentNullException">
         /// <paramref name="toolbar"/> or <paramref name="userContext"/> is null.
         /// </exception>  
         public DeviceScreenToolBarViewModel(IDeviceScreenToolbar toolbar, ILogger logger, IDeviceMessenger messenger, IDeviceScreenErrorHandler errorHandler, bool isShowActionButton, IUserContext userContext, SystemId systemId, ViewDataSource viewDataSource, IEventAggregator eventAggregator)
            : base(logger, errorHandler, userContext)
        {
            if (null == toolbar)
                throw new ArgumentNullException("toolbar");
 
            if (null == userContext)
                throw new ArgumentNullException("userContext");
 
             // The systemId and event aggregator are stored without a null check; only toolbar and
             // userContext are validated.
             this.NodeSystemId = systemId;
            _eventAggregator = eventAggregator;
             ObservableCollection<IDeviceScreenToolbarItemViewModel> toolbarModelList = new ObservableCollection<IDeviceScreenToolbarItemViewModel>();
 
             // Each toolbar item gets a view model in the order GetItems returns it, so the
             // displayed button order follows the toolbar definition.
             foreach (IDeviceScreenToolbarItem item in toolbar.GetItems())
             {
                 // A plain item view model is built for every item first, so any item that is not
                 // an ActionsToolbarItem still gets one.
                 IDeviceScreenToolbarItemViewModel model = new DeviceScreenToolbarItemViewModel(item, _eventAggregator, logger, errorHandler);
 
                 // Action items replace the plain model with one that receives the messenger and
                 // the action-button flag; the plain model made just above is dropped and never
                 // disposed here.
                 if (item is ActionsToolbarItem)
                 {
                     model = new ActionsToolbarItemViewModel(item, messenger, logger, errorHandler, isShowActionButton, eventAggregator);
                 }
                 toolbarModelList.Add(model);
             }
                 // Items is assigned once, after the list is complete, so the change notification
                 // fires a single time rather than once per item.
                 Items = toolbarModelList;
 
         }
          #endregion
 
 		#region Public Properties
 
         /// <summary>
         /// Gets the current Node System Id.
         /// </summary>
         public SystemId NodeSystemId { get { return this._nodeSystemId; } set { this._nodeSystemId = value; } }
        #endregion
        
        #region Implementation

        /// <summary>
        /// Performs application specific tasks associated with freeing.
        /// </summary>
        /// <param name="disposing">
        /// true to release both managed and unmanaged resources; false to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // Repeated Dispose calls return here, so the items are cleared and the base class
            // disposed only once.
            if (_disposed)
                return;

            if (disposing)
            {
                // Items may be null when the toolbar had no items set, and then there is nothing
                // to release.
                if (null != Items)
                {
                    List<IDeviceScreenToolbarItemViewModel> toRemove = null;

                    if (null != Items)
                    {
                        // The items are copied before the collection is cleared, because clearing
                        // would otherwise lose the references that still need disposing.
                        toRemove = Items.ToList();
                    }

                    // Clearing first removes the items from anything bound to the collection
                    // before they are disposed.
                    Items.Clear();

                    // Each item is taken off the copy before it is disposed, so an exception from
                    // one item is logged and the loop still moves on to the rest.
                    while (toRemove.Count > 0)
                    {
                        IDeviceScreenToolbarItemViewModel item = toRemove.First();

                        try
                        {
                            toRemove.Remove(item);

                            // Only items that implement IDisposable are disposed; others are
                            // simply dropped.
                            if (item is IDisposable)
                            {
                                ((IDisposable)item).Dispose();
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.Log(new LogEntry(string.Format("[{0}] An exception occurred while attempting to clear Actions. Exception: {1}.", GetType().Name, e), TraceEventType.Error));
                        }
                    }

                    // Setting Items to null raises a change notification, so bound views stop
                    // showing the disposed items.
                    Items = null;
                }
            }

            // The flag is set before the base Dispose runs, so an exception in the base does not
            // lead to this cleanup running again.
            _disposed = true;
            base.Dispose(disposing);
        }
            
        #endregion
    }
}
