/*
 * String constants for addressing conventional device views: a path prefix under the
 * ConventionalDeviceSet object, and two suffixes ending in Current/NonEdit and Current/Edit.
 */
namespace Velledex.CCS.Conventional.Client.Client
{
    public static class ConventionalConstants 
    {
        public const string ConventionalDeviceViewPrefixPath = "/Objects/ConventionalDeviceSet/";

        public const string ConventionalDeviceSet = "ConventionalDeviceSet";

        public const string ConventionalDeviceNonEditViewSuffixPath = "/Current/NonEdit";

        public const string ConventionalDeviceEditViewSuffixPath = "/Current/Edit";
    }
}
