using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Data;

namespace Velledex.CCS.InformationModel.Interfaces.Results
{
    /// <summary>
    /// Result of a send request. The node and per-variable values are carried together so a caller
    /// can match each value to its request by Id.
    /// </summary>
    public class SendRequestResult : IResult
    {
        private SystemId id;
        private Status status;
        private Node node;

        public SendRequestResult()
        {
        }

        /// <summary>
        /// Chains to the full constructor with a fresh empty list, so VariableResults is never null
        /// when this overload is used.
        /// </summary>
        public SendRequestResult(SystemId id, Status status, Node node) : this(id, status, node, new List<SendRequestVariableResult>())
        {
        }

        /// <summary>
        /// Stores the sequence as given, without copying it, so later changes to the caller's
        /// collection show through VariableResults.
        /// </summary>
        public SendRequestResult(SystemId id, Status status, Node node, IEnumerable<SendRequestVariableResult> results)
        {
            this.Id = id;
            this.Status = status;
            this.Node = node;
            this.VariableResults = results;
        }

        /// <summary>
        /// ID Association of result.
        /// </summary>
        public SystemId Id
        {
            get
            {
                return this.id;
            }

            set
            {
                this.id = value;
            }
        }

        public Status Status
        {
            get
            {
                return this.status;
            }

            set
            {
                this.status = value;
            }
        }

        /// <summary>
        /// Returns the Node with the Variable, Action, or Command with which the
        /// result is Associated. Null if status doesn't meet Ok.
        /// </summary>
        public Node Node
        {
            get
            {
                return this.node;
            }

            set
            {
                this.node = value;
            }
        }

        /// <summary>
        /// Returns the results of the Variables associated with the Node.
        /// Will be empty if not Variable was requested. Null if status doesn't
        /// meet Ok.
        /// </summary>
        public IEnumerable<SendRequestVariableResult> VariableResults
        {
            get
            {
                return this.variableResults;
            }

            set
            {
                this.variableResults = value;
            }
        }

        /// <summary>
        /// Set only through the constructors or the setter. The parameterless constructor leaves it
        /// null.
        /// </summary>
        private IEnumerable<SendRequestVariableResult> variableResults;
    }
}
