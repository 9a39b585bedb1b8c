/*
 * A system-id specifier shaped exactly like DeviceSpecifier; only its type differs.
 */
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Client.Interfaces.Specifiers
{

	public class HistoricSpecifier : SystemIdentificationSpecifier
	{

		public HistoricSpecifier(SystemId systemIdentification) : base(systemIdentification) {}
	}
}
