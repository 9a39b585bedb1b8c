using System.Threading.Tasks;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// Interface to expose methods and properties used by Complex Item Views
    /// </summary>
    public interface IComplexItemViewModel
    {
        /// <summary>
        /// Label string from the UiD 
        /// </summary>
        string Label { get; }

        /// <summary>
        /// Help Uri string from the UiD 
        /// </summary>
        string Help { get; }

        /// <summary>
        /// Whether any and all errors occurred in step 3.  Subscribe, Init and Refresh
        /// All other errors handle exceptions and set the Validity accordingly and non-ending.
        /// </summary>
        bool Validity { get; }

        /// <summary>
        /// Method to deal with the invoke action if type is init
        /// </summary>
        /// <returns></returns>
        Task InvokeInitActionsAsync();

        /// <summary>
        /// Method to deal with the invoke action if type is refresh
        /// </summary>
        /// <param name="isCallFromInit">whether this is a start up refresh call from init </param>
        /// <returns></returns>
        Task InvokeRefreshActionsAsync(bool isCallFromInit);

        /// <summary>
        /// Method to deal with the invoke action if type is exit
        /// </summary>
        /// <returns>if action finished successfully</returns>
        Task InvokeExitActionsAsync();

        /// <summary>
        /// Perform an exit while managing edit state
        /// </summary>
        /// <returns></returns>
        Task<bool> CanClose();      
    }
}
