namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// A device description template of a view; its browse name is the name IView.ApplyDdTemplate
    /// takes, and its label, help and validity are read as attributes.
    /// </summary>
    public interface IDdTemplate : IBaseNode
    {
    }
}
