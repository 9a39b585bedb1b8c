using Velledex.CCS.UipHosting.UipRenderer.Common;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	/// <summary>
	/// One action: its label, an enabled flag, a bindable command, and execute and can-execute
	/// methods that take a parameter.
	/// </summary>
	public interface IUipActionViewModel
	{
		bool IsEnabled { get; }
		string Label { get; }
		DelegateCommand ButtonCommand { get; }
		void ExecuteAction(object parameter);
		bool CanExecute(object parameter);
	}
}
