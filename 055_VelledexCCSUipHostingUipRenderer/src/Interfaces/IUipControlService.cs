/*
 * Gets a UIP control instance for an assembly named by its full path, asynchronously.
 */
using System.Threading.Tasks;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	public interface IUipControlService
	{
		Task<GetUipControlInstanceResult> GetUipControlInstanceAsync(string assemblyFullPath);
	}
}
