namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// A parameter that is written together with the other members of its write-as-one relation.
    /// </summary>
    public interface IWriteAsOneParameter : IParameterBase
    {
    }
}
