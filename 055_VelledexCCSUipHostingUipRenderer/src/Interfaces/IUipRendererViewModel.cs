/*
 * View model for one hosted UIP that exposes its WPF control, its DTM UI function and a renderer
 * state that callers can set. InitializeAsync takes the Fdi frame, and CloseAsync reports through
 * the supplied callback whether the close completed.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Velledex.CCS.Common.Data;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.ViewModels;
using Fdi.Dtm.Ui;
using Fdi.Frame;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	public interface IUipRendererViewModel : IDisposable
	{
		FrameworkElement UipControl { get; }
		IDtmUiFunction DtmUiFunction { get; }
		UipRendererState State { get; set; }
		IUipInstanceId GetUipInstanceId();
		Task InitializeAsync(IFrame uipFrame);
		Task CloseAsync(IUipCloseCompletedCallback onCloseCompletedCallback);
	}
}
