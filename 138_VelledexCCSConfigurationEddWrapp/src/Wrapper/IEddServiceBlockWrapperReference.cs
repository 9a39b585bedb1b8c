using Velledex.CCS.Configuration.EddWrapper.Interop;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper
{
    /// <summary>
    /// The engine block reference the EDD service builds from a block's information (see
    /// <see cref="IEddServiceBlockWrapperReferenceFactory"/>).
    /// </summary>
    public interface IEddServiceBlockWrapperReference : BlockReference
    {
    }
}
