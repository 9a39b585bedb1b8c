/*
 * Collects host properties one at a time and returns them all as an FdiList.
 */
using Fdi;
using Fdi.Frame;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
namespace Velledex.CCS.UipHosting.UipRenderer.Interfaces
{
	public interface IUipHostingPropertiesService
	{
		void Add(HostProperty hostProperty);
		FdiList<HostProperty> GetHostProperties();
	}
}
