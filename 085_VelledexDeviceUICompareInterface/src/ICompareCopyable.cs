namespace Velledex.DeviceUI.Compare.Interfaces
{
    using System.Threading.Tasks;

    /// <summary>
    /// An interface to copy view models 
    /// </summary>
    public interface ICompareCopyable
    {
        /// <summary>
        /// Gets or sets a value indicating whether [factory protected items found].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [factory protected items found]; otherwise, <c>false</c>.
        /// </value>
        bool FactoryProtectedItemsFound { get; set; }

        /// <summary>
        /// Copy right to left async
        /// </summary>
        /// <returns>Task to track</returns>
        Task CopyToLeftAsync();

        /// <summary>
        /// Copy left to right async
        /// </summary>
        /// <returns>Task to track</returns>
        Task CopyToRightAsync();
    }
}
