using Velledex.CCS.Common.Actions;
using Velledex.CCS.Common.Data.ReferenceIdentifier;

namespace Velledex.CCS.Fdi.Core
{
    // This is a common interface to support special cases (see UidRequest)
    // Part of this interface is now defined in Configuration Service so that user drive diagnostic can do "Get Dynamics".
    public interface ICallContext
    {
        /// <summary>
        /// Per-call state: the workspace, scratch values, dependency tracking and the builtin
        /// save-values store.
        /// </summary>
        IWorkspace Workspace { get; }
        void SetValue(IdedValueItemReferenceIdentifier referenceIdentifier, object value);

        object GetValue(IdedValueItemReferenceIdentifier referenceIdentifier);

        IDependencyRecorder DependencyRecorder { get; }

        CallHandleContext Context { get; }

        /// <summary>
        /// This store is separate from SetValue and GetValue; values put here are reported as saved
        /// by the builtin.
        /// </summary>
        void PutValueToBuiltinSaveValuesStorage(IdedValueItemReferenceIdentifier referenceIdentifier, object value);

        object GetValueFromBuiltinSaveValuesStorage(IdedValueItemReferenceIdentifier referenceIdentifier);

        /// <summary>
        /// Marks that the list is being rebuilt after its count variable arrived, so the rebuild is
        /// not started again within it.
        /// </summary>
        bool CallingRecreateListAfterCountVariableValueReceived { get; set; }
    }
}
