/*
 * Holds IPv4 address, subnet mask and gateway text as plain public fields.
 */
namespace Velledex.CCS.Communication.Hsi.FDICommServer.Fdi.Profinet
{
	public class ProfinetAdditionalAddressInformation
	{
		public string IPv4;

		public string SubnetMask;

		public string Gateway;
	}
}
