using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.Actions.Interfaces;
using Velledex.Utilities.Common.ViewModels;

namespace Velledex.DeviceUI.Actions.Common.ViewModels.ResponseObject
{
    /// <summary>
    /// Represents ViewModel for SelectionItem response object.
    /// </summary>
    public class SelectionItemViewModel : BaseViewModel, ISelectionItem, IDisposable
    {
        #region Public Variables

        /// <summary>
        /// Gets/sets the selection item index.
        /// </summary>
        public uint SelectedIndex
        {
            get { return _selectedIndex; }
            // The index is not checked against Selections; any uint value is stored and raised as
            // changed.
            set { this.RaiseAndSetIfChanged(nameof(SelectedIndex), ref _selectedIndex, value); }
        }

        /// <summary>
        /// Gets the selection items.
        /// </summary>
        public IEnumerable<SelectionItem> Selections
        {
            get { return _selections; }
            private set { this.RaiseAndSetIfChanged(nameof(Selections), ref _selections, value); }
        }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logger">Instance of Ilogger</param>
        /// <param name="selections">Instance of selection items</param>
        public SelectionItemViewModel(ILogger logger, IEnumerable<SelectionItem> selections)
        {
            // Both arguments are required; an empty sequence is accepted and gives no choices.
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            if (selections == null)
            {
                throw new ArgumentNullException("selections");
            }

            _logger = logger;
            // The sequence is stored as given, not copied, so later changes to the source show
            // through Selections.
            this.Selections = selections;

        }

        #region Destructor/IDisposable.Dispose

        /// <summary>
        /// Destructor to release memory. 
        /// </summary>
        ~SelectionItemViewModel()
        {
            // The finalizer runs the same managed release as Dispose, logging before and after it.
            _logger.Log(new LogEntry(string.Format(CultureInfo.CurrentCulture, "[{0}]Destruction Started.", GetType().Name),
                TraceEventType.Information));

            Dispose();

            _logger.Log(new LogEntry(string.Format(CultureInfo.CurrentCulture, "[{0}]Destruction Completed.", GetType().Name),
                TraceEventType.Information));
        }

        /// <summary>
        /// Releases memory
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Release all acquired memory in this call,
        /// But this must not call destructor.
        /// </summary>
        /// <param name="disposing">
        /// if true, signals that disposing method is called from Dispose
        /// if false, signals that disposing method is called from destructor.
        /// </param>
        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if ( Selections != null)
                     {
                        // ToList builds a new list, so clearing it leaves the caller's sequence
                        // untouched; only the reference below is dropped.
                        Selections.ToList().Clear();
                        // Going through the setter raises a change notification for Selections.
                        Selections = null;
                    }
                }
                catch (Exception ex)
                {
                    _logger.Log(new LogEntry(string.Format(CultureInfo.CurrentCulture, "[{0}] Error while disposing: {1}", GetType().Name, ex),
                        TraceEventType.Error));
                }
            }
        }
        #endregion Destructor/IDisposable.Dispose


        #region Private Variables

        /// <summary>
        /// Holds the selected Index
        /// </summary>
        private uint _selectedIndex;

        /// <summary>
        /// Holds the list of selection items
        /// </summary>
        private IEnumerable<SelectionItem> _selections;


        private ILogger _logger;
        #endregion

    }
}
