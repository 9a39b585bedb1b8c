namespace Velledex.CCS.Communication.Hsi.Interfaces
{
	/// <summary>
	/// FfCompletion enum to indicate Completion status if FF device
	/// CompletedSuccess indicates Success
	/// CompletedNoResponse indicates no Response 
	/// CompletedOtherError indicates other errors
	/// </summary>
    public enum FfCompletion
    {
		/// <summary>
		/// Member order sets the implicit values, with CompletedSuccess equal to 0.
		/// </summary>
		CompletedSuccess,
		CompletedNoResponse,
		CompletedOtherError
    }
}
