/*
 * Disposable panel that holds a UipFastThreadSafeCollection of action view models; InitializeAsync
 * reports success or failure as a bool.
 */
using System;
using System.Threading.Tasks;
using Velledex.CCS.UipHosting.UipRenderer.Common;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	public interface IUipActionPanelViewModel : IDisposable
	{
		UipFastThreadSafeCollection<UipActionViewModel> DtmUiActions { get; set; }
		Task<bool> InitializeAsync();
	}
}
