using Fdi.DataTypes;
using System.Collections.Generic;

namespace Velledex.DeviceScreens.Interfaces
{
    /// <summary>
    /// Data type
    /// </summary>
    public interface ITransferConfigParameterErrorDetailViewModel
    {
        /// <summary>
        /// Gets the label.
        /// </summary>
        /// <value>
        /// The label.
        /// </value>
        string Label { get; }

        /// <summary>
        /// Gets the help.
        /// </summary>
        /// <value>
        /// The help.
        /// </value>
        string Help { get; }

        /// <summary>
        /// Gets the list of ranges.
        /// </summary>
        /// <value>
        /// The list of ranges.
        /// </value>
        IEnumerable<object> ListOfRanges { get; }

        /// <summary>
        /// Gets the display format.
        /// </summary>
        /// <value>
        /// The display format.
        /// </value>
        string DisplayFormat { get; }

        /// <summary>
        /// Gets the type of the data.
        /// </summary>
        /// <value>
        /// The type of the data.
        /// </value>
        DataType DataType { get; }
    }
}
