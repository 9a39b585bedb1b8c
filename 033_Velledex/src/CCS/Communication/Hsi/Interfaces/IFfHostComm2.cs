using System;

namespace Velledex.CCS.Communication.Hsi.Interfaces
{
	/// <summary>
	/// Interface containing 2 new HSI Host Communication functions that send
	///  FF Identify requests to the Host Application. Need 2 interfaces to make
	///  sure existing builds are not broken
	/// </summary>
	public interface IFfHostComm2 : IHostComm2, IHostComm
	{
		/// <summary>
		/// Interface Initiator function to start sending an FF Identify Request to the Host application
		/// </summary>
		/// <param name="ffIdentifyHostSpecifier">Asynchronous specifier telling the FF Identify Request what to send the Host Application</param>
		/// <param name="callback">Asynchronous delegate to call when done</param>
		/// <param name="state">Asynchronous state to save so it can be retrieved later</param>
		IAsyncResult BeginIdentifyRequest(FfIdentifyHostSpecifier ffIdentifyHostSpecifier, AsyncCallback callback, Object state);

		/// <summary>
		/// Interface Completer function to finish sending an FF Identify Request to the Host application for the FF device
		/// </summary>
		/// <param name="ar">Asynchronous Identify Request passed to the called to provide the specifier and the status of the send</param>
		FfIdentifyHostSpecifier EndIdentifyRequest(IAsyncResult ar);
	}
}
