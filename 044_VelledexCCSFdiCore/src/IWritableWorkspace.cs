/*
 * A workspace that is also a data source and lets callers set a variable's value directly.
 */
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Fdi.Core
{
    public interface IWritableWorkspace : IWorkspace, IDataSource
    {
        void SetValue(IdedValueItemReferenceIdentifier idedValueItemReferenceIdentifier, CallHandleContext context, object value);
    }
}
