namespace Velledex.DeviceUI.UidRenderer.Common
{
    #region Usings

    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Common.Data;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    #endregion

    /// <summary>
    /// ParameterInfoSpecifier implementation.
    /// </summary>
    public class ParameterInfoSpecifier : IParameterInfoSpecifier
    {
        #region Properties

        /// <summary>
        /// Gets or sets the UID node.
        /// </summary>
        /// <value>
        /// The UID node.
        /// </value>
        public IParameterBase ParameterNode { get; set; }

        /// <summary>
        /// Gets or sets the type of the variable.
        /// </summary>
        /// <value>
        /// The type of the variable.
        /// </value>
        public VariableTypeEnum VariableType { get; set; }

        #endregion
    }
}
