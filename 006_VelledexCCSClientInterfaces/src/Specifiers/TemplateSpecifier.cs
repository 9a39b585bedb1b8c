using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Client.Interfaces.Specifiers
{
    /// <summary>
    /// Used for GetIConfigurationModel method calls.
    /// </summary>
    public class TemplateSpecifier : SystemIdentificationSpecifier
    {
        /// <summary>
        /// Constructor used to make TemplateSpecifier.
        /// </summary>
        /// <param name="systemIdentification">Uniquely identifies the system for which the Template applies.</param>
        public TemplateSpecifier(SystemId systemIdentification) : base(systemIdentification)
        {

        }
    }
}
