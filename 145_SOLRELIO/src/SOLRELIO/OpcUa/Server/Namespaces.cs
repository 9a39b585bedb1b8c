namespace SOLRELIO.OpcUa.Server
{
    #region Namespaces Class
    /// <summary>
    /// A class that declares constants for all Namespaces referenced by the model design.
    /// </summary>
    public static class Namespaces
    {
        /// <summary>
        /// The URI for the OpcUa namespace (.NET code namespace is 'Opc.Ua').
        /// </summary>
        public const string OpcUa = "http://opcfoundation.org/UA/";

        /// <summary>
        /// The URI for the OpcUaXsd namespace (.NET code namespace is 'Opc.Ua').
        /// </summary>
        public const string OpcUaXsd = "http://opcfoundation.org/UA/2008/02/Types.xsd";

        /// <summary>
        /// The URI for the SOLRELIO namespace (.NET code namespace is 'SOLRELIO.OpcUa.Server').
        /// </summary>
        public const string SOLRELIO = "http://tempuri.org/UA/SOLRELIO/";
    }
    #endregion
}
