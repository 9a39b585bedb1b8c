namespace Velledex.CCS.Communication.Hsi.Interfaces
{
    /// <summary>
    /// An HSI part that evaluates HART responses.
    /// </summary>
    public interface IHartResponseValidator : IResponseValidator
    {
    }
}
