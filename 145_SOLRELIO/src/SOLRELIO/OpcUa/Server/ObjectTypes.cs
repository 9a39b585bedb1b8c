using Opc.Ua;
using System.CodeDom.Compiler;

namespace SOLRELIO.OpcUa.Server
{
    /// <summary>
    /// A class that declares constants for all ObjectTypes in the Model.
    /// </summary>
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public static class ObjectTypes
    {
        #region ObjectType Identifiers
        /// <summary>
        /// The identifier for the ParameterType ObjectType.
        /// </summary>
        public const uint ParameterType = 383;

        /// <summary>
        /// The identifier for the TransmitterType ObjectType.
        /// </summary>
        public const uint TransmitterType = 384;

        /// <summary>
        /// The identifier for the NetworkType ObjectType.
        /// </summary>
        public const uint NetworkType = 4;

        /// <summary>
        /// The identifier for the AlarmType ObjectType.
        /// </summary>
        public const uint AlarmType = 385;
        #endregion
    }
}
