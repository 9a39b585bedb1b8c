using System;
using System.CodeDom.Compiler;

using Opc.Ua;

namespace SOLRELIO.OpcUa.Server
{
    /// <summary>
    /// A class that declares constants for all Objects in the Model.
    /// </summary>
    [GeneratedCodeAttribute("Opc.Ua.ModelCompiler", "1.0.0.0")]
    public static class Objects
    {
        #region Object Identifiers
        /// <summary>
        /// The identifier for the NetworkType_Devices Object.
        /// </summary>
        public const uint NetworkType_Devices = 141;

        /// <summary>
        /// The identifier for the SystemFolderType Object.
        /// </summary>
        public const uint SystemFolderType = 142;

        /// <summary>
        /// The identifier for the SystemFolderType_Network Object.
        /// </summary>
        public const uint SystemFolderType_Network = 143;

        /// <summary>
        /// The identifier for the SystemFolderType_Network_Devices Object.
        /// </summary>
        public const uint SystemFolderType_Network_Devices = 214;
        #endregion
    }
}
