namespace Velledex.CCS.Communication.Hsi.Interfaces
{
    /// <summary>
    /// An HSI part that builds and decomposes HART frames.
    /// </summary>
    public interface IHartMessageBuilder : IMessageBuilder
    {
    }
}
