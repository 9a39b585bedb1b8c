/*
 * Disposable callback that takes progress updates and the final progress report, each
 * asynchronously as an Fdi ProgressInfo.
 */
using System;
using System.Threading.Tasks;
using Fdi;
namespace Velledex.CCS.UipHosting.UipRenderer.FdiClientServices
{
	public interface IProgressUpdateCallback : IDisposable
	{
		Task EndProgressAsync(ProgressInfo progressInfo);
		Task UpdateProgressAsync(ProgressInfo progressInfo);
	}
}
