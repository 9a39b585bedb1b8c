/*
 * Creates an Fdi progress UI from a message and a CancelEventHandler.
 */
using Fdi.Frame.Ui;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	public interface IUipProgressModelFactory
	{
		IProgressUi Create(string message, CancelEventHandler cancelEventHandler);
	}
}
