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

        // Other spellings of the members above.
        NONE = None,
        Unknown = None,
        ONLINE = Online,
        Device = Online,
        Current = Online,
        Polled = Online,
        OFFLINE = Offline,
        OfflineDevice = Offline,
        OfflineData = Offline,
        PersistedOfflineData = Offline,
        HISTORIC = Historic,
        HistoricalView = Historic,
        TEMPLATE_ONLINE = Template,
        TemplateOffline = OfflineTemplate,
        TEMPLATE_OFFLINE = OfflineTemplate,
        CONVENTIONAL_DEVICE = ConventionalDevice,
    }
}
