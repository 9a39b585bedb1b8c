namespace Velledex.CCS.Common.Data
{
    /// <summary>
    /// Questions asked of a class attribute value.
    /// </summary>
    public static class ClassEnumExtensions
    {
        private const ClassEnum LocalClasses = ClassEnum.eddwrapperAttributeClassLocal | ClassEnum.CT_LOCAL_A | ClassEnum.CT_LOCAL_B;

        /// <summary>
        /// True when the class holds a local class (LOCAL, LOCAL_A or LOCAL_B): the item lives in the host, not in the device.
        /// </summary>
        public static bool IsClassLocal(this ClassEnum value)
        {
            return (value & LocalClasses) != 0;
        }
    }
}
