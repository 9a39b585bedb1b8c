/*
 * Holds one named user setting as a pair of settable strings.
 */
namespace Velledex.CCS.UipHosting.UipRenderer.FdiClientServices
{
    public class UserSetting
    {
        public string Name { get;  set; }
        public string Value { get; set; }
    }
}
