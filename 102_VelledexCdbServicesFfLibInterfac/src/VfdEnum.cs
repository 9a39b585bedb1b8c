/*
 * Two VFD kinds, 0 and 1; the remaining names are aliases.
 */
namespace Velledex.CdbServices.FfLib.Interfaces
{
    public enum VfdEnum
    {
        VfdNm = 0,
        VfdFb,
        Device = VfdNm,
        Active = VfdFb,
        Working = VfdFb
    }
}
