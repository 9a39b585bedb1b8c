namespace Velledex.CCS.Configuration.EddWrapper.Interop
{
    /// <summary>
    /// Argument positions of the dynamic-attribute builtins (GetDynamicAttribute, SetDynamicAttribute):
    /// the block, the item reference, the attribute and the value.
    /// </summary>
    public static class EddWrapperFdiBuiltinArgOrder
    {
        public const uint BlockIndex = 0;
        public const uint ItemReference = 1;
        public const uint AttributeType = 2;
        public const uint GetDynamicAttributeResponse = 3;
    }
}
