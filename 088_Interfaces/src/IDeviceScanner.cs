/*
 * Scans a device asynchronously from a specifier; EndScanDevice takes the Begin call's
 * IAsyncResult and returns the result.
 */
using System;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;

public interface IDeviceScanner
{
	IAsyncResult BeginScanDevice(ScanDeviceSpecifier specifier, AsyncCallback callback, object state);

	ScanDeviceResult EndScanDevice(IAsyncResult asyncResult);
}
