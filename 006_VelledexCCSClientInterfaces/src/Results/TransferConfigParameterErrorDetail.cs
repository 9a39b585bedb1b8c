using System;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Client.Interfaces.Results
{
    /// <summary>
    /// This class is the result of transfer config parameter errors.
    /// </summary>
    public class TransferConfigParameterErrorDetail
    {
        #region private data members

        private readonly SingleResult<IParameter> _parameterSingleResult;
        #endregion

        #region public facing members
        /// <summary>
        /// Status of the transfer config for the given parameter
        /// </summary>
        public Status Status { get; private set; }

        #endregion

        #region public facing methods
        /// <summary>
        /// Overloaded constructor for TransferConfigParameterErrorDetail class
        /// </summary>
        /// <param name="status"> Status of the transfer config for the given parameter </param>
        /// <param name="parameterSingleResult">Single Result of the type IParameter</param>
        public TransferConfigParameterErrorDetail(Status status, SingleResult<IParameter> parameterSingleResult)
        {
            // status is checked first, then parameterSingleResult, and nothing is assigned unless
            // both are non-null.
            switch (status)
            {
                case null:
                    throw new ArgumentNullException(nameof(status), "status must be valid");
                default:
                    switch (parameterSingleResult)
                    {
                        case null:
                            throw new ArgumentNullException(nameof(parameterSingleResult), "parameterSingleResult must be valid");
                        default:
                            Status = status;
                            // The reference is stored as given, so later changes to that result
                            // are visible through GetParameter.
                            _parameterSingleResult = parameterSingleResult;
                            break;
                    }

                    break;
            }
        }

        /// <summary>
        /// Method to retrieve the single result from _parameterSingleResult
        /// on the basis parameter type
        /// </summary>
        /// <returns>SingleResult of the type IParameter</returns>
        public SingleResult<IParameter> GetParameter()
        {
            // This always returns the instance passed to the constructor and is never null.
            return _parameterSingleResult;
        }
        #endregion
    }
}
