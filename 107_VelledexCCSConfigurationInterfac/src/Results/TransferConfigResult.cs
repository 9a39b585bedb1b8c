/*
 * Reports a configuration transfer as an overall Status plus one
 * TransferConfigParameterErrorResult per failed parameter; both properties can be changed after
 * construction.
 */
using Velledex.CCS.Common.Status;
using System.Collections.Generic;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    public class TransferConfigResult
    {
        public Status Status { get; set; }
        public IEnumerable<TransferConfigParameterErrorResult> ParameterErrorResultList { get; set; }
        /// <summary>
        /// Leaves ParameterErrorResultList null, so readers should check it before enumerating.
        /// </summary>
        public TransferConfigResult(){ }
        public TransferConfigResult(Status status, IEnumerable<TransferConfigParameterErrorResult> parameterErrorResultList)
        {
            Status = status;
            ParameterErrorResultList = parameterErrorResultList;
        }
    }
}
