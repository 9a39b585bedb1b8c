using Velledex.DeviceUI.UidRenderer.Interfaces;

using Velledex.Utilities.Common.ViewModels;

namespace Velledex.DeviceUI.UidRenderer.View.Controls.PageContainer
{
	/// <summary>
	/// This is the view model for each Page that is shown in the Overflow Control.
	/// </summary>
	public class OverflowItemViewModel : BaseViewModel
	{
		#region Members

		private IPageContainerViewModel _pageViewModel;

		/// <summary>
		/// Selection state of this entry in the overflow list, raised for binding.
		/// </summary>
		private bool _selected;

		/// <summary>
		/// Set when the page will be or has been modified; the view model only stores it and never
		/// clears it itself.
		/// </summary>
		private bool _isModified;
		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="OverflowItemViewModel"/> class.
		/// </summary>
		/// <param name="page">Page ViewModel to show.</param>
		public OverflowItemViewModel(IPageContainerViewModel page)
		{
			// Assigned through the property so a change notification is raised on construction as
			// well.
			OverflowItem = page;
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the Item.
		/// </summary>
		public IPageContainerViewModel OverflowItem
		{
			get { return _pageViewModel; }
			// RaiseAndSetIfChanged notifies only when the page reference actually changes.
			set { RaiseAndSetIfChanged(nameof(OverflowItem), ref _pageViewModel, value); }
		}

		/// <summary>
		/// Gets or sets the value indicating whether this <see cref="OverflowItemViewModel"/> is selected.
		/// </summary>
		public bool IsSelected
		{
			get { return _selected; }
			set { RaiseAndSetIfChanged(nameof(IsSelected), ref _selected, value); }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this page will or has been modified.
		/// </summary>
		public bool IsModified
		{
			get { return _isModified; }
			set { RaiseAndSetIfChanged(nameof(IsModified), ref _isModified, value); }
		}
		#endregion
	}
}
