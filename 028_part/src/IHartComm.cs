/// <summary>
/// Marks an HSI channel that carries HART requests (HartHsiComm).
/// </summary>
public interface IHartComm
{
}
