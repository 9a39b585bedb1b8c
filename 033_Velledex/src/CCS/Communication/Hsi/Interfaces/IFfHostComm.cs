namespace Velledex.CCS.Communication.Hsi.Interfaces
{
	/// <summary>
	/// Interface containing the HSI Host Communication function that sends FF Identify request to the Host Application:
	///  Identify request using the IdentifyDeviceSpecifier
	/// </summary>
	public interface IFfHostComm : IHostComm
    {
		/// <summary>
		///  Interface function to send the Identify request to the Host Application: Identify request using the IdentifyDeviceSpecifier
		/// </summary>
		/// <param name="ffIdentifyHostSpecifier">FF identify device host specifier to tell the FF Host Communication what to send the Host Application</param>
		void IdentifyRequest(FfIdentifyHostSpecifier ffIdentifyHostSpecifier);
    }
}
