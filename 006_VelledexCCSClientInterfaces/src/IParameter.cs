/*
 * A parameter node that adds its path relative to a parameter set.
 */
namespace Velledex.CCS.Client.Interfaces
{
    using Velledex.CCS.Common.Data;
    using Results;

    public interface IParameter : IParameterBase
    {
        string RelativePathFromParameterSet { get; }
    }
}
