using Velledex.CCS.Common.Data;
using System.Collections.ObjectModel;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// The grid can be subscribed to and can launch sub-windows. VectorList is observable, so the
    /// view follows it as vectors are added or removed.
    /// </summary>
    public interface IGridViewModel : IContainSubWindowCallback, IParameterChangeNotification, ISubscribable
    {
        /// <summary>
        /// Flag indicating if any vector is modified in grid.
        /// </summary>
        bool IsModified { get; }

        /// <summary>
        /// Indicates if heading to be rendered in table.
        /// </summary>
        bool IsHeadingVisible { get; }

        /// <summary>
        /// Indicates if grid data is to be rendered in row-wise or column-wise fashion.
        /// </summary>
        OrientationEnum Orientation { get; }

        /// <summary>
        /// Represents number of vectors to be displayed.
        /// </summary>
        ObservableCollection<IVectorViewModel> VectorList { get; }
    }
}
