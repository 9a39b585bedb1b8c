namespace Velledex.DeviceUI.UidRenderer.Interfaces
{
    /// <summary>
    /// Defines a value based attribute view model which
    /// has Value attribute write notation and gets value validity    
    /// </summary>
    public interface IValueAttributeViewModel : IOverruleDataAttributeViewModel
    {   
        /// <summary>
        /// Returns true if the attribute is valid else return false
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Indicates if the attribute is update to date, out of date etc.., data.
        /// </summary>
        IAttributeDataQuality DataQuality { get; }

        /// <summary>
        /// True when the value may be written but not read back.
        /// </summary>
        bool IsWriteOnly { get; set; }

        /// <summary>
        /// Reloads the value from its source.
        /// </summary>
        void RefreshValue();
    }
}
