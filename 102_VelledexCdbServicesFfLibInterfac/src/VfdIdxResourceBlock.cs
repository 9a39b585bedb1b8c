namespace Velledex.CdbServices.FfLib.Interfaces
{
    /// <summary>
    /// Relative OD index of a resource block parameter (added to the block's starting OD index).
    /// </summary>
    public enum VfdIdxResourceBlock : byte
    {
        Restart = 16
    }
}
