/*
 * Builds HART messages whose short-frame polling address is parsed directly from the host path
 * string.
 */
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Communication.Hsi.Common;
using Velledex.CCS.HsiServices.Interfaces;
using System;

public class PollingAddressMessageBuilder : HartMessageBuilder
{
    public PollingAddressMessageBuilder(IDevicesCommSettings settings, IConfigurationSettings configSettings) : base(settings, configSettings)
    {
    }

    protected override byte GetPollingAddressForShortFrame(string hostPath)
    {
        // Parses as decimal, so "15" gives 15; values above 255 throw OverflowException and
        // non-numeric text throws FormatException.
        return Convert.ToByte(hostPath);
    }
}
