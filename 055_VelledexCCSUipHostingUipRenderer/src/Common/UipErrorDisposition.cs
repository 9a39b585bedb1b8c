/*
 * Two ways an error can be handled: displayed or logged.
 */
using Velledex.CCS.UipHosting.UipRenderer.Common;
namespace Velledex.CCS.UipHosting.UipRenderer.Common
{
	public enum UipErrorDisposition
	{
		Display,
		Log
	}
}
