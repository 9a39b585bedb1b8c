/*
 * A parameter that is also a UID item, adding flags for showing its label, value and units, plus
 * its variable type.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Common.Data;
    using Results;

    public interface IUidParameter : IUidBase, IParameterBase
    {
        SingleResult<bool> GetDisplayLabel();

        SingleResult<bool> GetDisplayValue();

        SingleResult<bool> GetDisplayUnits();

        SingleResult<VariableTypeEnum> GetVariableType();
    }
}
