using System;
using Velledex.VELRANEX.Configuration.Interfaces.Results;
using Velledex.VELRANEX.Configuration.Interfaces.Specifiers;

/// <summary>
/// Asynchronous device scan: BeginScanDevice starts it and EndScanDevice returns the result.
/// </summary>
public interface IDeviceScanner
{
	IAsyncResult BeginScanDevice(ScanDeviceSpecifier specifier, AsyncCallback callback, object state);

	ScanDeviceResult EndScanDevice(IAsyncResult asyncResult);
}
