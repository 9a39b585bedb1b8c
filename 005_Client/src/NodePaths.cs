/// <summary>
/// Holds node path fragments as constants: the device, template and historic set roots and
/// ParameterSetPath begin and end with a slash, while the online, offline, current and historic
/// edit and non-edit segments begin with one but have none at the end.
/// </summary>
public static class NodePaths
{
    public const string DeviceSetPath = "/Objects/DeviceSet/";
    public const string OnlineNonEditPath = "/Online/NonEdit";
    public const string OnlineEditPath = "/Online/Edit";
    public const string OfflineNonEditPath = "/Offline/NonEdit";
    public const string OfflineEditPath = "/Offline/Edit";
    public const string TemplateSetPath = "/Objects/TemplateSet/";
    public const string CurrentNonEditPath = "/Current/NonEdit";
    public const string CurrentEditPath = "/Current/Edit";
    public const string HistoricSetPath = "/Objects/HistoricSet/";
    public const string HistoricNonEditPath = "/Historic/NonEdit";
    public const string HistoricEditPath = "/Historic/Edit";
    public const string ParameterSetPath = "/ParameterSet/";
}
