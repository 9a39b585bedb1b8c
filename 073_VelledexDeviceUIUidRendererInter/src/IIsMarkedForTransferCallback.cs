namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// Both methods are asynchronous, so callers must await them to keep transfer state in order.
    /// </summary>
    public interface IIsMarkedForTransferCallback
    {
        /// <summary>
        /// Method to update the state of the is marked for transfer when it is checked
        /// </summary>
        /// <returns>a task</returns>
        System.Threading.Tasks.Task ItemHasBeenCheckedAsync();

        /// <summary>
        /// For unchecked event
        /// </summary>
        /// <returns>a task</returns>
        System.Threading.Tasks.Task ItemHasBeenUnCheckedAsync();
    }
}
