/*
 * Identifies itself as the validator for bit-enumerated variables and accepts every value for
 * them, because its validation method performs no checks and returns without throwing.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common
{
    public class EnumVariableValidator : IVariableValidator
    {
        public VariableTypeEnum VariableType
        {
            get
            {
                return VariableTypeEnum.BitEnumerated;
            }
        }

        /// <summary>
        /// The parameters go unused, so the outcome never depends on the value or on the EDD
        /// service.
        /// </summary>
        public void ValidateVariableValue(IdedValueItemReferenceIdentifier referenceIdentifier, object value, IEddService eddService, CallHandleContext context)
        {
        }
    }
}
