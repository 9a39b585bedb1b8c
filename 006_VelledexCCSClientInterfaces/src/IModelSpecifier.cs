namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// Names the model an IModelFactory or IModelProvider is to create; each specifier class
    /// carries its own data and the factory chooses the provider by its type.
    /// </summary>
    public interface IModelSpecifier
    {
    }
}
