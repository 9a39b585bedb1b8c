namespace Velledex.DeviceScreens.ViewModel.NodeModelHandler
{
	using System;

	using CCS.Client.Interfaces;

	using DeviceScreens.Common.Interfaces;

	using Utilities.Common;

	/// <summary>
	/// View Model for default node views in device screen.
	/// </summary>
	public class UidNodeViewInformationViewModel : NodeViewInformationViewModel, IUidNodeViewInformationViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="UidNodeViewInformationViewModel"/> class.
        /// </summary>
        public UidNodeViewInformationViewModel(IDisplayAreaViewModel displayAreaViewModel, IRootNavigationItemViewModel rootNavigationItem, ViewDataSource deviceViewDataSource, IUidBase parentRootUidBase) :
            base(displayAreaViewModel, rootNavigationItem, deviceViewDataSource)
        {
			// The base constructor runs first, so its checks on the display area and navigation
			// item throw before this check on the parent root uid is reached.
			if (parentRootUidBase == null)
			{
				throw new ArgumentNullException("parentRootUidBase");
			}

			ParentRootUidBase = parentRootUidBase;
		}

	    /// <summary>
	    ///  Gets the Parent root uid base
	    /// </summary>
	    public IUidBase ParentRootUidBase { get; private set; }
    }
}
