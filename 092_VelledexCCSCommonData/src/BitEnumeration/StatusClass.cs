/*
 * Pairs a status class with a list of output classes, both set by the constructor.
 */
namespace Velledex.CCS.Common.Data.BitEnumeration
{
    public class StatusClass
    {
        private BitStatusClass _bitStatusClass;
        private BitOutputClassList _bitOutputClassList;

        public BitStatusClass BitStatusClass
        {
            get => _bitStatusClass;

            // The private setter keeps BitStatusClass fixed after construction, while
            // BitOutputClassList can still be replaced. The constructor stores null arguments as
            // given.
            private set => _bitStatusClass = value;
        }

        public BitOutputClassList BitOutputClassList
        {
            get => _bitOutputClassList;
            set => _bitOutputClassList = value;
        }

        public StatusClass(BitStatusClass bitStatusClass, BitOutputClassList bitOutputClasses)
        {
            BitStatusClass = bitStatusClass;

            BitOutputClassList = bitOutputClasses;
        }
    }
}
