namespace Velledex.DeviceScreens.ViewModel.NodeModelHandler
{
	using System;

	using DeviceScreens.Common.Interfaces;

	using Utilities.Common;

	/// <summary>
	/// View Model for default node views in device screen.
	/// </summary>
	public class NodeViewInformationViewModel : INodeViewInformationViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NodeViewInformationViewModel"/> class.
        /// </summary>
 		public NodeViewInformationViewModel(IDisplayAreaViewModel displayAreaViewModel, IRootNavigationItemViewModel rootNavigationItem, ViewDataSource deviceViewDataSource)
        {
			// The navigation item and display area are required, while the view data source is
			// stored as given without a check.
			if (displayAreaViewModel == null)
			{
				throw new ArgumentNullException("displayAreaViewModel");
			}

			if (rootNavigationItem == null)
			{
				throw new ArgumentNullException("rootNavigationItem");
			}

			// These two values can later be replaced together through UpdateNavigationItems. The
			// view data source can never be replaced.
			DisplayAreaViewModel = displayAreaViewModel;
			RootNavigationItem = rootNavigationItem;
			DeviceViewDataSource = deviceViewDataSource;
		}

	    /// <summary>
	    /// Gets content area that needs to be displayed.
	    /// </summary>
	    public IDisplayAreaViewModel DisplayAreaViewModel { get; private set; }

	    ///<summary>
	    ///Gets the parent root navigation item.
	    ///</summary>
	    ///<example>Audit trail will be a child navigation item of a Device Information root navigation item</example>
	    public IRootNavigationItemViewModel RootNavigationItem { get; private set; }

	    /// <summary>
	    /// Gets the device view data source
	    /// </summary>
	    public ViewDataSource DeviceViewDataSource { get; private set; }

	    /// <summary>
		/// Updates the  rootNavigationItem and displayArea of the view status.
	    /// </summary>
		/// <param name="rootNavigationItem">The root navigation item.</param>
		/// <param name="displayArea">The display area.</param>
		public void UpdateNavigationItems(IRootNavigationItemViewModel rootNavigationItem, IDisplayAreaViewModel displayArea)
		{
			// Both arguments are checked before either is assigned, so a failed call leaves the
			// previous pair unchanged and never half updated.
			if (rootNavigationItem == null)
			{
				throw new ArgumentNullException("rootNavigationItem");
			}

			if (displayArea == null)
			{
				throw new ArgumentNullException("displayArea");
			}

			RootNavigationItem = rootNavigationItem;
			DisplayAreaViewModel = displayArea;
		}

	}
}
