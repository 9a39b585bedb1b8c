using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.InformationModel.Interfaces.Results
{
    /// <summary>
    /// Result of a configuration transfer. The overall Status and the per-parameter errors can both
    /// be meaningful, so a success can still list failed parameters.
    /// </summary>
    public class TransferConfigResult : IResult
    {
        private SystemId id;
        private Status status;
        private IEnumerable<TransferConfigParameterErrorResult> parameterErrorResultList;

        /// <summary>
        /// Leaves ParameterErrorResultList null, which readers treat as a non-Ok transfer rather
        /// than as no errors.
        /// </summary>
        public TransferConfigResult()
        {
        }

        /// <summary>
        /// Creates a new instance of TransferConfigResult with all values set.
        /// </summary>
        /// <param name="systemId">The adapter SystemID.</param>
        /// <param name="status">The status of the Transfer. See
        /// Status/TransferConfig.cs in this package.</param>
        /// <param name="parameterErrorResultList">The list of individual errors
        /// encountered in the transfer. This list is not meaningful unless the
        /// Status at Ok.</param>
        public TransferConfigResult(SystemId systemId, Status status, IEnumerable<TransferConfigParameterErrorResult> parameterErrorResultList)
        {
            // The list is stored as given, and a null argument is accepted unchanged, so an Ok
            // result can still have a null list.
            this.Id = systemId;
            this.Status = status;
            this.ParameterErrorResultList = parameterErrorResultList;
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
        /// Returns a list of failures per parameter. Emtpy if none.
        /// Null if status not Ok.
        /// </summary>
        public IEnumerable<TransferConfigParameterErrorResult> ParameterErrorResultList
        {
            get
            {
                return this.parameterErrorResultList;
            }

            // Holds the caller's sequence itself, so a lazily evaluated sequence is enumerated
            // again on each read.
            set
            {
                this.parameterErrorResultList = value;
            }
        }
    }
}
