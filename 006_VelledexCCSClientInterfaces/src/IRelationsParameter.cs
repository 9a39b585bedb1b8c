namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// A parameter on the left or right side of a relation (unit or refresh relation).
    /// </summary>
    public interface IRelationsParameter : IParameterBase
    {
    }
}
