/*
 * Keys for host properties; NoKey is the zero value, so it is also the enum's default.
 */
using Velledex.CCS.UipHosting.UipRenderer.HostProperties.Data;
namespace Velledex.CCS.UipHosting.UipRenderer.HostProperties.Data
{
	public enum HostPropertyKeys
	{
		NoKey,
		LocalClientDataPath
	}
}
