/*
 * Names three thread choices: the publisher's thread, the UI thread or a background thread.
 */
using Velledex.CCS.UipHosting.UipRenderer.Common.Events;
namespace Velledex.CCS.UipHosting.UipRenderer.Common.Events
{
	public enum ThreadOption
	{
		PublisherThread,
		UIThread,
		BackgroundThread
	}
}
