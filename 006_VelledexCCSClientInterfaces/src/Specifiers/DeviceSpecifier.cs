/*
 * Identifies a device by system id, which is passed unchanged to the shared base.
 */
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Client.Interfaces.Specifiers
{

	public class DeviceSpecifier : SystemIdentificationSpecifier
	{
		public DeviceSpecifier(SystemId systemIdentification) : base (systemIdentification) {}
	}
}
