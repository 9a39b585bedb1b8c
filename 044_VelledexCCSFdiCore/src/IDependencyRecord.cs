namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// One entry of a dependency recorder's trace (a value read, a request, a command, a note ...).
    /// </summary>
    public interface IDependencyRecord
    {
    }
}
