/*
 * Called asynchronously, with the progress view model concerned, when a progress display is
 * closing.
 */
using System.Threading.Tasks;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	public interface IProgressClosingCallback
	{
		Task OnProgressClosingAsync(IUipProgressViewModel uipProgressViewModel);
	}
}
