namespace Velledex.CCS.InformationModel.Aliasing
{
    /// <summary>
    ///     Describes constant values
    /// </summary>
    public static class Constants
    {
        /// <summary>
        ///     A menu used for confuguring device parameters.
        /// </summary>
        public const string ConfigurePurpose = "Configure";

        /// <summary>
        ///     A menu used for displaying *live* parameter values. (Note: this
        ///     may not be settable)
        /// </summary>
        public const string ProcessVariablesPurpose = "ProcessVariables";

        /// <summary>
        ///     A menu used for displaying device diagnostic information.
        /// </summary>
        public const string DiagnosticsPurpose = "Diagnostics";
    }
}
