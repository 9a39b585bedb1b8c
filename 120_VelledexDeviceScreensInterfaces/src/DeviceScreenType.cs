/*
 * Kinds of device screen, used by the factory, the model provider and the screen information.
 * Classic is 0 and the values are implicit, so inserting a member shifts the number of every later
 * one.
 */
namespace Velledex.DeviceScreens.Interfaces
{
	public enum DeviceScreenType
	{
		Classic,
		Offline,
		Online,
		Template,
		Historic,
		Conventional,
        Compare,
        BulkEdit,
        DeltaV,
        AuditTail,
        Configurator,
        Diagnostics,
        OfflineTemplate,
        OfflineHistoric,
        Overview,
        Alerts,
        Calibrate,
        Monitor,
        Configure,
        ComparisonTool,
        ReferenceConfigurationCompare,
        MainView,
        Dtm,
        Fdi,
        FdiPackage,
        TextDevice,
        Wireless,
        SensorDiagnostics,
        SingleSpecifierImage,
        UidDeviceHistory,
	}
}
