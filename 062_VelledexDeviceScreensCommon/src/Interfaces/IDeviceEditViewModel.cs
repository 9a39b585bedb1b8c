using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using System;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Used to Notify the editstate change to the view.
    /// </summary>
    public interface IDeviceEditViewModel : IDisposable
    {
        /// <summary>
        /// Gets or sets if device screen is working or not.
        /// </summary>
        bool IsWorking { get; set; }

        /// <summary>
        /// Gets an instance of IAccessControl for the node.
        /// </summary>
        IAccessControl Node { get; }

        /// <summary>
        /// Get the Edit Mode State
        /// CCS Client EditModeState setter should only be used by Framework classes and not by Device screens
        /// </summary>
        EditModeState EditModeStateValue { get; set; }      

        /// <summary>
        /// Ask the CCS Client to enter Edit mode
        /// </summary>
        void EnterEditMode();

        /// <summary>
        /// Ask the CCS Client to Exit Edit mode
        /// </summary>
        void ExitEditMode(string serviceReason);

        /// <summary>
        /// Ask the CCS Client to Abort Edit mode
        /// </summary>
        Status AbortEditMode();
    }
}
