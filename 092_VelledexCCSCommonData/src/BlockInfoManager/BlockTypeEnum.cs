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
        Device,
        Secondary,
        PartialSecondary,
        Tertiary,
        Tertiary1,
        Tertiary2,
        AGGREGATE_BLOCK,
        Diagnostic,
        Display,
        // Names the callers use for the same block kinds: BlockInfo and BlockNavigationItemViewModelListProvider (Undefined), CffReader (FB, TB).
        Undefined = TypeNone,
        FB = Function,
        TB = Transducer,
    }
}
