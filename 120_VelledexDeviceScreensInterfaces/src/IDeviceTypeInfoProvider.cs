/*
 * Per-device-type overrides used while building screens: labels, landing zone, layout sources,
 * vertical parameters, row breaks and chart height. It also gives the scale tick count and an
 * optimized-EDDL flag.
 */
namespace Velledex.DeviceScreens.Interfaces
{
	public interface IDeviceTypeInfoProvider
	{
		string GetLabelOverride(DeviceMenu sNavigationRootMenu);

		DeviceMenu GetLandingZoneOverride();

		bool ShouldShowVerticalParameters();

		bool RowbreakAfterNonInlineImage();

		bool GetChartHeightOverride();

		int GetNumScaleTicks();

		MenuSourceType GetLayoutSourceOverride(DeviceMenu sLayoutMenu);

		string GetLayoutMenuSourceOverride(DeviceMenu sLayoutMenuSource);
		bool IsOptimizedEDDLDevice();
	}
}
