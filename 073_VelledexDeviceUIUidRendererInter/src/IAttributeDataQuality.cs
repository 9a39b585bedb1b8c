using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ValueData;

namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// Interface exposing methods setting,getting and checking Quality state from the UI.
    /// </summary>
    public interface IAttributeDataQuality
    {
        #region Methods
        /// <summary>
        /// Set the quality.
        /// </summary>
        /// <param name="quality">Incoming quality</param>
        void SetQuality(DataQuality quality);

        /// <summary>
        ///  Get the actual string description of the data quality
        /// </summary>
        /// <returns>Quality String</returns>
        string GetQualityDescription();

        /// <summary>
        ///  Get the quality value.  Since the quality byte is not sent to the UI, this function
        ///  will ConvertTo the byte value to the best UI wanting quality enum.
        /// </summary>
        /// <returns>Quality Enum</returns>
        QualityEnum GetQuality();

        /// <summary>
        /// Get the secondary quality
        /// </summary>
        /// <returns></returns>
        QualityEnum GetSecondaryQuality();

        /// <summary>
        /// Updates the secondary quality
        /// </summary>
        /// <param name="secondaryQuality"></param>
        void UpdateSecondaryQuality(QualityEnum secondaryQuality);

        /// <summary>
        /// It combines the quality and secondary quality string
        /// </summary>
        /// <returns></returns>
        string GetQualityInformation();

        /// <summary>
        /// Check if the Quality state is in error state.
        /// </summary>
        /// <returns>if True Quality state ERROR else return False(OTHER)</returns>
        bool IsError();

        /// <summary>
        /// Check if the Quality state is in Default state.
        /// </summary>
        /// <returns>if True Quality state DEFAULT else return False(OTHER)</returns>
        bool IsDefault();
        #endregion
    }
}
