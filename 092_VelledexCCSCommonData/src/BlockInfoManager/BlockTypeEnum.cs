namespace Velledex.CCS.Common.Data.BlockInfoManager
{
    /// <summary>
    /// Undefined is zero and therefore the default.
    /// </summary>
    public enum BlockTypeEnum
    {
        Undefined,
        Resource,
        Transducer,
        Function,
        // Short names the CFF reader (010) uses for the same block kinds.
        FB = Function,
        TB = Transducer,
    }
}
