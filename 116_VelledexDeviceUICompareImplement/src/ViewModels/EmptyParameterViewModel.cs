using System;
using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common;

namespace Velledex.DeviceUI.Compare.Implementation.ViewModels
{
    /// <summary>
    /// MVVM ViewModel that is used as a target for empty parameter has changed report
    /// </summary>
    public class EmptyParameterViewModel : IItemViewModel
    {
        #region Interface IItemViewModel implementation

        /// <summary>
        /// Effective X size in number of layout cells of the ViewModel component associated with the item view model
        /// </summary>
        public ushort XSpanCount { get; private set; }

        /// <summary>
        /// Effective vertical size in number of layout cells of the ViewModel component associated with the item view model
        /// </summary>
        public ushort YSpanCount { get; private set; }

        /// <summary>
        /// If true, than item is selected for the bulk edit
        /// </summary>
        public bool IsForBulkEdit
        {
            get { return _isForBulkEdit; }
            set { _isForBulkEdit = value; }
        }
        /// <summary>
        /// Starts false, so a new placeholder is not selected for bulk edit until a caller sets it.
        /// </summary>
        private bool _isForBulkEdit;

        /// <summary>
        /// Current item state (Normal, Started) 
        /// </summary>
        public ItemState State
        {
            get { return _state; }
            set { _state = value; }
        }
        /// <summary>
        /// Defaults to the zero value of ItemState until a caller sets it.
        /// </summary>
        private ItemState _state;

        /// <summary>
        /// Status of the ViewModel.
        /// </summary>
        /// <remarks>
        /// Based on this property view will show error/warning information.
        /// </remarks>
        public Status Status
        {
            get { return _status; }
            private set { _status = value; }
        }
        private Status _status;

        /// <summary>
        /// Is item read only (like in Health Report)
        /// </summary>
        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set { _isReadOnly = value; }
        }
        /// <summary>
        /// Starts false; this class never reads the flag itself and leaves it to callers.
        /// </summary>
        private bool _isReadOnly;

        /// <summary>
        /// Holds the view data source as given; this class never reads it or checks it for null.
        /// </summary>
        public ViewDataSource View
        {
            get { return _view; }
            set { _view = value; }
        }
        private ViewDataSource _view;


        /// <summary>
        /// If true, Write as one popup is allowed for the given item 
        /// </summary>
        public bool IsWriteAsOnePopupAllowed
        {
            get { return _isWriteAsOnePopupAllowed; }
            set { _isWriteAsOnePopupAllowed = value; }
        }
        private bool _isWriteAsOnePopupAllowed;

        /// <summary>
        /// Contains the individual layout properties of the item
        /// </summary>
        public ILayoutRule LayoutRule
        {
            get { return _layoutRule; }
            set { _layoutRule = value; }
        }
        /// <summary>
        /// Starts null; callers that read the layout rule must expect no rule until one is
        /// assigned.
        /// </summary>
        private ILayoutRule _layoutRule;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="EmptyParameterViewModel"/> class
        /// </summary>
        public EmptyParameterViewModel()
            : base()
        {
            // Status is left null so the view has no error or warning information to show for this
            // placeholder item.
            Status = null;
            // The placeholder always fills exactly one layout cell in each direction; the spans
            // have private setters, so only this constructor sets them.
            XSpanCount = 1;
            YSpanCount = 1;
        }

        #region Interface IDisposable implementation

        /// <summary>
        /// Releases resources associated with the object
        /// </summary>
        public void Dispose()
        {
            // Dispose(bool) holds no work, so this call releases nothing; the class owns no
            // resources of its own.
            Dispose(true);
        }

        /// <summary>
        /// Releases resources associated with the object
        /// </summary>
        /// <param name="disposing">True if disposing</param>
        private void Dispose(bool disposing)
        {
        }
        #endregion

    }
}
