using Velledex.CCS.Configuration.EddWrapper.Interop;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper
{
    /// <summary>
    /// The engine block reference list the EDD service builds from block references (see
    /// <see cref="IEddServiceWrapperBlockReferenceListFactory"/>).
    /// </summary>
    public interface IEddServiceWrapperBlockReferenceList : BlockReferenceList
    {
    }
}
