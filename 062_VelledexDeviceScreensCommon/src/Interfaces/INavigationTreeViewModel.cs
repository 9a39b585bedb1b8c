using Velledex.DeviceScreens.Interfaces;
using System;

namespace Velledex.DeviceScreens.Common.Interfaces
{
    /// <summary>
    /// Item in the navigation tree view. Bad data is reported upward through
    /// ParentNavigationCallback.
    /// </summary>
    public interface INavigationTreeViewModel : INavigationParentCallBack, ITreeNodeRendererInfo, IMessengerMember, IDisposable
    {
        /// <summary>
        /// Gets or sets the top level menu associated with the Navigation Item.
        /// </summary>
        DeviceMenu TopLevelMenu { get; set; }

        /// <summary>
        /// Gets or sets the Parent Navigation item associated with the Navigation Item.
        /// </summary>
        INavigationParentCallBack ParentNavigationCallback { get; set; }

        /// <summary>
        /// Gets or sets the Name of the Navigation Item
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Gets Set The Selection Status of the Navigation Item
        /// </summary>
        bool IsSelected { get; set; }

        /// <summary>
        /// Gets Set The Expansion Status of the Navigation Item
        /// </summary>
        bool IsExpanded { get; set; }

        /// <summary>
        /// Gets Set The SubWindowMenu Status of the Navigation Item
        /// </summary>
        bool ShowSubWindowIcon { get; set; }

        /// <summary>
        /// Gets Set The DataGood Status of the Navigation Item
        /// </summary>
        bool IsDataGood { get; set; }

        /// <summary>
        /// Gets a value indicating whether is a RootMenu Item in the Navigation Item List or Not
        /// </summary>
        bool IsMainMenu { get; }

        /// <summary>
        /// Gets a Value indicating whether Navigation Item Done Loading or Not
        /// </summary>
        bool DoneLoading { get; }

        /// <summary>
        /// Creates the Children for the Navigation Item
        /// </summary>
        void InitializeExpectedChildren();

        /// <summary>
        /// Refreshes Children of the NavigationItem
        /// </summary>
        /// <param name="topLevelFunctionalGroup">Top level FunctionalGroup object to create Header list</param>
        void RefreshChildren(CCS.Client.Interfaces.ITopLevelFunctionalGroup topLevelFunctionalGroup);

        /// <summary>
        /// Determine the Landing Node for the NaigationItem
        /// </summary>
        void FindLandingNode();
    }
}
