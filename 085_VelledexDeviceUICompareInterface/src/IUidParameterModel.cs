namespace Velledex.DeviceUI.Compare.Interfaces
{
    using Velledex.CCS.Client.Interfaces.Data;

    /// <summary>
    /// UID parameter
    /// </summary>
    public interface IUidParameterModel
    {
        /// <summary>
        /// Gets the reference identifier.
        /// </summary>
        /// <returns>the reference identifier</returns>
        AttributeValue GetReferenceId();

        /// <summary>
        /// Determines whether [is class diagnostic].
        /// </summary>
        /// <returns>true if the class diagnostics else false</returns>
        bool IsClassDiagnostic();

        /// <summary>
        /// Determines whether [is class dynamic].
        /// </summary>
        /// <returns>true if the class dynamic else false</returns>
        bool IsClassDynamic();
    }
}
