namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// A device template, opened read-only; created from a TemplateSpecifier.
    /// </summary>
    public interface ITemplateView : IView
    {
    }
}
