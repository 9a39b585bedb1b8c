namespace Velledex.CCS.Client.Interfaces
{
    /// <summary>
    /// A CCS model of some kind.
    /// </summary>
    public interface IModel
    {
        /// <summary>
        /// Gets the model context.
        /// </summary>
        /// <value>
        /// The model context.
        /// </value>
        IModelContext ModelContext { get; }
    }
}
