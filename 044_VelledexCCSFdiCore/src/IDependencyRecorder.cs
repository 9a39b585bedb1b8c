/*
 * Collects a trace of what happens while a call resolves values: the items it depended on,
 * free-text notes, request ids, circular dependency findings, and start and end marks for
 * requests, commands, defaulting, refresh actions and post-read actions. Callers report each event
 * through a Record method as it happens. The accumulated results are read back through
 * DependencyList, which holds item identifiers, and DependencyRecordList, which holds full
 * records.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using System.Collections.Generic;

namespace Velledex.CCS.Fdi.Core
{
    public interface IDependencyRecorder
    {
        void RecordDependency(IdedValueItemReferenceIdentifier referenceIdentifier);
        void RecordNote(string note);
        void RecordRequestStart(RequestOperation requestOperation, IdedValueItemReferenceIdentifier referenceIdentifier);
        void RecordRequestEnd(RequestOperation requestOperation, IdedValueItemReferenceIdentifier referenceIdentifier);
        /// <summary>
        /// Attaches a numeric request id to the trace.
        /// </summary>
        void RecordRequestId(uint requestId);
        void RecordCommandStart(CommandListElement commandListElement);
        void RecordCommandEnd(CommandListElement commandListElement);
        /// <summary>
        /// Takes a message together with the record at which the circular dependency was found.
        /// </summary>
        void RecordCircularDependencyDetected(string message, IDependencyRecord dependencyRecord);
        void RecordDefaultingStart(IdedValueItemReferenceIdentifier referenceIdentifier);
        void RecordDefaultingEnd(IdedValueItemReferenceIdentifier referenceIdentifier);
        void RecordRefreshActionStart(IdedValueItemReferenceIdentifier referenceIdentifier);
        void RecordRefreshActionEnd(IdedValueItemReferenceIdentifier referenceIdentifier);
        void RecordPostReadActionStart(IdedValueItemReferenceIdentifier referenceIdentifier);
        void RecordPostReadActionEnd(IdedValueItemReferenceIdentifier referenceIdentifier);
        IEnumerable<IdedValueItemReferenceIdentifier> DependencyList { get; }
        IEnumerable<IDependencyRecord> DependencyRecordList { get; }
    }
}
