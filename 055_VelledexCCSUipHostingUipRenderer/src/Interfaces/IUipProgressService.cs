/*
 * Shows progress for a given progress UI and asynchronously returns the resulting progress view
 * model paired with a Status.
 */
using System;
using System.Threading.Tasks;
using Velledex.CCS.Common.Status;
using Fdi.Frame.Ui;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	public interface IUipProgressService
	{
		Task<Tuple<IUipProgressViewModel, Status>> ShowProgressAsync(IProgressUi uipProgressModel);
	}
}
