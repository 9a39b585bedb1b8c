/*
 * Groups the application-specific and standard action sets, using the Fdi.Dtm.Ui types.
 */
using Fdi.Dtm.Ui;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	public interface IUipActionsModel
	{
		IApplicationSpecificActions ApplicationSpecificActions { get; }
		IStandardActions StandardActions { get; }
	}
}
