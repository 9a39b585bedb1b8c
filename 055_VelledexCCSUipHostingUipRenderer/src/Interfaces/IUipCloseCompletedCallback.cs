/*
 * Told asynchronously whether a close attempt ended with the UI actually closed.
 */
using System.Threading.Tasks;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	public interface IUipCloseCompletedCallback
	{
		Task NotifyOnCloseCompletedAsync(bool isClosed);
	}
}
