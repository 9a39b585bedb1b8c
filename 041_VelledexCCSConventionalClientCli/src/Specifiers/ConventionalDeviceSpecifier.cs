/*
 * A device specifier that adds nothing to SystemIdentificationSpecifier; providers accept only
 * this exact type.
 */
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Conventional.Client.Client.Specifiers
{
    public class ConventionalDeviceSpecifier : SystemIdentificationSpecifier
    {
        public ConventionalDeviceSpecifier(SystemId systemIdentification) : base(systemIdentification)
        {
        }
    }
}
