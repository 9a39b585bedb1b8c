/*
 * Derives a parameter type and size from a wrapper type object, returning both through out
 * parameters.
 */
using Velledex.CCS.Configuration.EddWrapper.Interop;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces
{
    public interface IParamValueResolver
    {
        void ResolveTypeSize(object type, out ParamType paramType, out ushort size);
    }
}
