namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    /// <summary>
    /// Wrapper Equivalent of Tokamak's FDI_HANDLE_READ & FDI_HANDLE_WRITE flags.
    /// Used when updating EDD variable through _isInitiate & _isReferenced callbacks 
    /// from types - 
	/// Methods, Commands, Variables, Variable Lists & Command Lists.
    /// </summary>
    public enum WrapperHandlingEnumerations
    {
        /// <summary>
        /// Values start at 1 and are distinct bits, so Read and Write can be combined as 3.
        /// </summary>
        FDI_Read = 1,
        FDI_Write = 2,

        // Other spellings of the members above.
        HT_READ = FDI_Read,
        HT_WRITE = FDI_Write,
        wrhRead = FDI_Read,
        wrhWrite = FDI_Write,
    }
}
