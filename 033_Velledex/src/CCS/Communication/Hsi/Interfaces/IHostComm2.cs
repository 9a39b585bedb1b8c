using System;

namespace Velledex.CCS.Communication.Hsi.Interfaces
{
    /// <summary>
    /// Interface that provides new asynchronous functions to HostComm interface
    /// to Start and Complete asynchronous comm with the Host Application
    /// </summary>
    public interface IHostComm2 : IHostComm
    {
		/// <summary>
		/// Interface Initiator function to start the send of the Hsi Request Object to the device via the Host Application
		/// </summary>
		/// <param name="hostspec">HostSpecifierBase - base specifier passed into send function</param>
		/// <param name="callback">asynchronous delegate to call when done</param>
		/// <param name="state">asynchronous state to save so it can be retrieved later</param>
        IAsyncResult BeginSend(HostSpecifierBase hostspec, AsyncCallback callback, Object state);

		/// <summary>
		/// Interface Completer function to finish the send of the Hsi Request Object to the device via the Host Application
		/// </summary>
		/// <param name="ar">Asynchronous object that is passed to the called to give it the original HostSpcifierBase and ultimately the response</param>
		HostSpecifierBase EndSend(IAsyncResult ar);
	}
}
