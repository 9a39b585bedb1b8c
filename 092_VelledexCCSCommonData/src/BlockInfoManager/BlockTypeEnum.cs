namespace Velledex.CCS.Common.Data.BlockInfoManager
{
    /// <summary>
    /// TypeNone is zero and therefore the default.
    /// </summary>
    public enum BlockTypeEnum
    {
        TypeNone,
        Resource,
        Transducer,
        Function,
    }
}
