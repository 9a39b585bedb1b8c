/*
 * Read-only progress snapshot: a message, a percentage complete, a caller state object and an
 * associated Fdi progress UI.
 */
using Fdi.Frame.Ui;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	public interface IProgressInfo
	{
		object AsyncState { get; }
		string Message { get; }
		int PercentageComplete { get; }
		IProgressUi ProgressUi { get; }
	}
}
