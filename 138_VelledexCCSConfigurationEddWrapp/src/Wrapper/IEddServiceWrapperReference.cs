using Velledex.CCS.Configuration.EddWrapper.Interop;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper
{
    /// <summary>
    /// The engine reference the EDD service builds from one of its own reference identifiers (see
    /// <see cref="IEddServiceWrapperReferenceFactory"/>).
    /// </summary>
    public interface IEddServiceWrapperReference : WrapperReference
    {
    }
}
