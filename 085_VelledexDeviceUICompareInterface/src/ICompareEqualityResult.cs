namespace Velledex.DeviceUI.Compare.Interfaces
{
    using System.Collections.Generic;

    /// <summary>
    /// Compare Equality Result interface
    /// </summary>
    public interface ICompareEqualityResult
    {
        /// <summary>
        /// Is left equal to right value
        /// </summary>
        bool IsLeftEqualToRight { get; }

        /// <summary>
        /// Items with different values value
        /// </summary>
        IEnumerable<ICompareViewModel> ItemsWithDifferentValues { get; }
    }
}
