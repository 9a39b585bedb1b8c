/*
 * Five statuses a window can report, from Loading to UnImplemented.
 */
using Velledex.CCS.UipHosting.UipRenderer.Common;
namespace Velledex.CCS.UipHosting.UipRenderer.Common
{
	public enum WindowStatus
	{
		Loading,
		Busy,
		Error,
		Ready,
		UnImplemented
	}
}
