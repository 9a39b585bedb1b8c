namespace Velledex.Utilities.Common
{
    /// <summary>
    /// Where the data a device screen or renderer shows comes from: the device itself (online), the
    /// stored offline configuration, a historic record, a template, and the other sources the
    /// screens name. The default (0) is None.
    /// </summary>
    public enum ViewDataSource
    {
        None = 0,
        Online,
        Offline,
        Historic,
        Template,
        OfflineTemplate,
        ConventionalDevice,
        AmsDeviceRecord,
        BuiltIn,
        Configuration,
        Currently_Loaded,
        Data,
        Database,
        DeviceAndDeviceMemory,
        DeviceMemory,
        DeviceToolAndDeviceMemory,
        Diagnostics,
        EtherNetIp,
        FDI,
        Local,
        LocalDevice,
        Measurement,
        OfflineConfigure,
        OnlineApp,
        Overrule,
        Payload,
        Primary,
        Server,
        Source,
        UnconfiguredDevice,
        Wireless,
    }
}
