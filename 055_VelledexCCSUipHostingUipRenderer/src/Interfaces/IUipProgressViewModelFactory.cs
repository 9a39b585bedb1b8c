/*
 * Wraps a UipProgressModel in a view model that reports its closing to the given callback.
 */
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Models;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	public interface IUipProgressViewModelFactory
	{
		IUipProgressViewModel Create(UipProgressModel model, IProgressClosingCallback progressClosingCallback);
	}
}
