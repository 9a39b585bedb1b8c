namespace Velledex.CCS.InformationModel.Fdi.Interfaces
{
    /// <summary>
    /// This Enumeration defines the different kinds of resource menus that can be stored
    /// within an both a SET and an IMS server.
    /// </summary>
    public enum ResourceMenuType
    {
        /// <summary>
        /// Indicates that the resource menu is a configuration based resource menu
        /// </summary>
        Configure,
        /// <summary>
        /// Indicates that the resource menu is a status based resource menu
        /// </summary>
        Status,
        /// <summary>
        /// Indicates that the resourre menu is a faceplate based resource menu
        /// </summary>
        Faceplate,
        /// <summary>
        /// Indicates that the resource menu is plant web diagnostic based resource menu
        /// </summary>
        PlantWebDiagnostics
    }
}
