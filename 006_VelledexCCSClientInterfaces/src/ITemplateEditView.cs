namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// A device template opened for editing; created from a TemplateSpecifier.
    /// </summary>
    public interface ITemplateEditView : IView
    {
    }
}
