namespace Velledex.DeviceScreens.ViewModel.NavigationViewModel
{
    /// <summary>
    /// Menus names..
    /// </summary>
    public static class RootMenuNameConstants
    {
        /// <summary>
        /// DeviceRootMenu.
        /// </summary>
        public const string DeviceRootMenu = "device_root_menu";

        /// <summary>
        /// DeviceRootWHAMenu.
        /// </summary>
        public const string DeviceRootWhaMenu = "device_root_wha_menu";

        /// <summary>
        /// DiagnosticRootMenu.
        /// </summary>
        public const string DiagnosticRootMenu = "diagnostic_root_menu";

        /// <summary>
        /// ProcessVariablesRootMenu.
        /// </summary>
        public const string ProcessVariablesRootMenu = "process_variables_root_menu";

        /// <summary>
        /// DefaultBlockMenu.
        /// </summary>
        public const string DefaultBlockMenu = "DefaultBlockMenu";

        /// <summary>
        /// DeviceResourceRootMenu.
        /// </summary>
        public const string DeviceResourceRootMenu = "ResourceConfigureMenu";

        /// <summary>
        /// DiagnosticResourceRootMenu.
        /// </summary>
        public const string DiagnosticResourceRootMenu = "ResourceDiagnosticsMenu";

        /// <summary>
        /// ProcessVariablesResourceRootMenu.
        /// </summary>
        public const string ProcessVariablesResourceRootMenu = "ResourceProcessVariablesMenu";

        /// <summary>
        /// Default Root menu.
        /// </summary>
        public const string RootMenu = "root_menu";

        /// <summary>
        /// Off line Root menu.
        /// </summary>
        public const string OfflineRootMenu = "offline_root_menu";

        /// <summary>
        /// Maintenance Root menu
        /// </summary>
        public const string MaintenanceRootMenu = "maintenance_root_menu";
    }
}
