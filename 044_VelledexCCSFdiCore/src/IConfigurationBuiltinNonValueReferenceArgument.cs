using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// A builtin argument naming an item that holds no value (a list, a block ...), resolved within the
    /// given block instance.
    /// </summary>
    public interface IConfigurationBuiltinNonValueReferenceArgument
    {
        IdedNonValueItemReferenceIdentifier GetNonValueReference(int blockInstance, CallHandleContext context);
    }
}
