/*
 * Builds the actions model for a DTM UI function, scoped to one system and one UIP instance.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Fdi.Dtm.Ui;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	public interface IUipActionsModelFactory
	{
		IUipActionsModel Create(IDtmUiFunction dtmUiFunction, SystemId systemId, IUipInstanceId uipInstanceId);
	}
}
