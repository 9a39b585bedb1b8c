using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// View model of a chart source
    /// </summary>
    public interface ISourceViewModel : IItemViewModelDataInitialization, IErrorNotification, IErrorHandling, IItemErrorCallback, ISubscribable, IDisposable
    {
        /// <summary>
        /// Gets or sets the source label
        /// </summary>
        String Label { get; set; }

        /// <summary>
        /// Gets or sets the source help
        /// </summary>
        String Help { get; set; }

        /// <summary>
        /// Gets or sets the source member description
        /// </summary>
        String MemberDescription { get; set; }

        /// <summary>
        /// Gets or sets the source member help
        /// </summary>
        String MemberHelp { get; set; }

        /// <summary>
        /// Gets or sets the source name
        /// </summary>
        String Name { get; set; }

        /// <summary>
        /// Gets or sets the source line type
        /// </summary>
        LineTypeEnum LineType { get; set; }

        /// <summary>
        /// Gets or sets source validity
        /// </summary>
        Boolean Validity { get; set; }

        /// <summary>
        /// Gets or sets the source visibility
        /// </summary>
        Boolean Visibility { get; set; }

        /// <summary>
        /// Gets or sets the source emphasis
        /// </summary>
        Boolean Emphasis { get; set; }

        /// <summary>
        /// Gets or sets the source line color
        /// </summary>
        UInt32 LineColor { get; set; }

        /// <summary>
        /// Scaling
        /// </summary>
        ScalingEnum CurrentScaling { get; set; }

        /// <summary>
        /// Axis limits
        /// </summary>
        ObservableCollection<ILimitViewModel> Limits { get; set; }

        /// <summary>
        /// Parameter viewmodels
        /// </summary>
        ParameterListViewModel Parameters { get; set; }

        /// <summary>
        /// Vertical axis
        /// </summary>
        IAxisViewModel VerticalAxis { get; set; }

        /// <summary>
        /// Axis actions that are performed during Initialization
        /// </summary>
        IEnumerable<IUidAction> InitActionListData { get; }

        /// <summary>
        /// Axis actions invoked during Refresh
        /// </summary>
        IEnumerable<IUidAction> RefreshActionListData { get; }

        /// <summary>
        /// Axis actions that are to be executed during Exit
        /// </summary>
        IEnumerable<IUidAction> ExitActionListData { get; }

        /// <summary>
        /// Is initialization aborted
        /// </summary>
        bool IsInitAborted { get; set; }

        /// <summary>
        /// Is refresh aborted
        /// </summary>
        bool IsRefreshAborted { get; set; }

        /// <summary>
        /// Determines if we have data in SourceViewModel
        /// </summary>
        /// <returns></returns>
        bool IsData();

        /// <summary>
        /// Updates source parameters ViewModels
        /// </summary>
        /// <param name="paramList">Read parameter value</param>
        void UpdateParameters(List<SingleResult<IUidMemberParameter>> paramList);

        /// <summary>
        /// Update parameters ViewModels from the server
        /// </summary>
        System.Threading.Tasks.Task UpdateSourceParameters();
    }
}
