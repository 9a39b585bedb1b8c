/*
 * Converts a raw value, given its variable type and size, and reports success.
 */
using Velledex.CCS.Common.Data;

namespace Velledex.CCS.Fdi.Core
{
    public interface IParameterObjectValueConverter
    {
        bool ConvertRawEddValueToCcsValue(VariableTypeEnum varTypeEnum, uint size, object rawEddValue, out object ccsValue);
    }
}
