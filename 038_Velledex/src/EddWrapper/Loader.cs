/*
 * Static factory that returns a new EddWrapperClass on each call, typed as IEddWrapper.
 */
namespace EddWrapper
{
    public class Loader
    {
        public static IEddWrapper CreateEddWrapper()
        {
            return new EddWrapperClass();
        }
    }
}
