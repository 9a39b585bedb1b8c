/*
 * Three node event codes with fixed values that leave gaps between them: 1, 3 and 15.
 */
namespace Velledex.CdbServices.FfLib.Interfaces
{
    public enum FfNodeEvents : int
    {
        NodeEventDead = 1,
        NodeEventLiveAndAwake = 3,
        NodeEventHostLiveAndAwake = 15
    }
}
