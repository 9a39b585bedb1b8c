/*
 * Holds the master type, baud rate and retry count handed to the modem driver; the constructor
 * fills all three, and the public setters let callers change them afterwards.
 */
using System;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces;
using Velledex.CCS.Communication.Hsi.HartModemDriverDotNet.Interfaces.Constants;

/// <summary>
/// configuration class to be provided to modem driver
/// </summary>
internal class HartModemConfiguration : IHartModemDeviceConfiguration
{
    private MasterType _masterType;
    private BaudRate _baudRate;
    /// <summary>
    /// Unsigned, so a negative count cannot be stored; zero is accepted because nothing checks the
    /// value.
    /// </summary>
    private UInt32 _retryCount;

    public MasterType MasterType
    {
        get
        {
            return _masterType;
        }
        set
        {
            _masterType = value;
        }
    }

    public BaudRate BaudRate
    {
        get
        {
            return _baudRate;
        }
        set
        {
            _baudRate = value;
        }
    }

    public UInt32 RetryCount
    {
        get
        {
            return _retryCount;
        }
        set
        {
            _retryCount = value;
        }
    }

    /// <summary>
    /// Assigns through the property setters, which store each argument exactly as given without
    /// validation.
    /// </summary>
    public HartModemConfiguration(MasterType masterType, BaudRate baudRate, UInt32 retryCount)
    {
        MasterType = masterType;
        BaudRate = baudRate;
        RetryCount = retryCount;
    }
}
