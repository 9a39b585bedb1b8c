using System;
using System.Collections.Generic;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Interface for Compare Node Selection View Model.
    /// </summary>
    public interface ICompareNodeSelectionViewModel : INodeDataInitializerViewModel, IDisposable
    {
        /// <summary>
        /// Compare Node Selection List
        /// </summary>
        List<ICompareDeviceNodeSelectionViewModel> CompareNodeSelectionList { get; }
    } 
}
