/*
 * Shows a WPF message box asynchronously and yields the MessageBoxResult the user chose. Each
 * overload drops one more trailing parameter, down to the text alone, so the implementation picks
 * any omitted caption, buttons, icon and default result.
 */
using System.Threading.Tasks;
using System.Windows;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	public interface IUipMessageBoxService
	{
		/// <summary>
		/// In WPF, defaultResult is the result returned when the user makes no explicit choice.
		/// </summary>
		Task<MessageBoxResult> ShowMessageBoxAsync(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult);
		Task<MessageBoxResult> ShowMessageBoxAsync(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon);
		Task<MessageBoxResult> ShowMessageBoxAsync(string messageBoxText, string caption, MessageBoxButton button);
		Task<MessageBoxResult> ShowMessageBoxAsync(string messageBoxText, string caption);
		Task<MessageBoxResult> ShowMessageBoxAsync(string messageBoxText);
	}
}
