/*
 * Window-level view model with a read-only title, modality and shell state, plus async
 * initialization. OnWindowClosing has the CancelEventHandler shape, so setting e.Cancel can keep
 * the window open.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using Velledex.CCS.Common.Data;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.ViewModels;
using Fdi.Dtm.Ui;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	public interface IUipWindowShellViewModel
	{
		string WindowTitle { get; }
		bool IsModal { get; }
		UipWindowShellState ShellState { get; }
		IUipInstanceId GetUipInstanceId();
		Task InitializeAsync();
		void OnWindowClosing(object sender, CancelEventArgs e);
	}
}
