using Velledex.CCS.Common.Status;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System.Threading.Tasks;

namespace Velledex.DeviceUI.UidRenderer.Common.Interfaces
{
    /// <summary>
    /// Presents an interface for simple value attributes.
    /// </summary>
    public interface ISimpleValueAttributeViewModel
    {
        #region Public Properties

        /// <summary>
        /// Gets the status result of the data get request.
        /// </summary>
        Status Status { get; }

        /// <summary>
        /// Gets a value indication whether this instance is in error state.
        /// Returns false if the data fetch was successful, else returns true.
        /// </summary>
        bool IsError { get; }

        /// <summary>
        /// Gets or sets the associated attribute's data quality.
        /// </summary>
        IAttributeDataQuality DataQuality { get; set; }

        /// <summary>
        /// Contains the attribute's data.
        /// </summary>
        object Data { get; set; }

        #endregion

        #region Interface Methods

        /// <summary>
        /// Returns the attribute's data.
        /// </summary>
        /// <returns>Status of the data pre-fetching</returns>
        Task<Status> GetDataAsync();

        #endregion
    }
}
