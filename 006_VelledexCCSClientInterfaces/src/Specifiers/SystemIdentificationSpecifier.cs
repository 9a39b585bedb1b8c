/*
 * Base for specifiers keyed by a SystemId, which is stored as given, with null accepted.
 */
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Client.Interfaces.Specifiers
{

	public abstract class SystemIdentificationSpecifier : IModelSpecifier
	{

		public SystemId SystemIdentification { get; private set; }

		protected SystemIdentificationSpecifier(SystemId systemIdentification)
		{
			SystemIdentification = systemIdentification;
		}
	}
}
