using System;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Client.Interfaces.Results
{
    /// <summary>
    /// This class is the base single service request response.
    /// </summary>
    public class SingleResult<T> : StatusResult
    {
        #region public members

        /// <summary>
        /// Method for fetching and setting the Data
        /// </summary>
        public T Data { get; private set; }

        #endregion

        #region protected methods

        /// <summary>
        /// Overloaded constructor for the SingleResult
        /// </summary>
        /// <param name="data">
        /// Data for successful result for single attribute
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Thrown when the passed in parameter is null
        /// </exception>
        public SingleResult(T data)
        {
            // Null data is rejected, so a result built this way always carries a value. A value
            // type such as int is never null and always passes.
            if (data == null)
            {
                throw new ArgumentNullException(nameof(data), "data must be valid");
            }

            Data = data;
        }

        /// <summary>
        /// Overloaded constructor for the SingleResult
        /// </summary>
        /// <param name="innerStatus">
        /// Failure status for failure
        /// </param>
        /// <param name="statusData">
        /// statusData requestType for Status
        /// </param>
        public SingleResult(Status innerStatus, object statusData) : base(innerStatus, statusData)
        {
            // Data is left at its default, which is null for reference types, so failure results
            // carry no payload.
            Data = default(T);
        }

        /// <summary>
        /// Overloaded constructor for the SingleResult
        /// </summary>
        /// <param name="partialAttributeValue">
        /// Partial attribute value
        /// </param>
        /// <param name="innerStatus">
        /// Failure status for failure
        /// </param>
        /// <param name="statusData">
        /// statusData requestType for Status
        /// </param>
        /// <exception cref="ArgumentException">
        /// Thrown when the partial attribute value is not of type AttributeValue
        /// </exception>
        /// <exception cref="ArgumentNullException">
        /// Thrown when statusData param is null
        /// </exception>
        public SingleResult(T partialAttributeValue, Status innerStatus, object statusData)
        {
            switch (statusData)
            {
                // statusData is checked before partialAttributeValue, so if both are invalid the
                // ArgumentNullException for statusData is the one thrown.
                case null:
                    throw new ArgumentNullException(nameof(statusData), "statusData must be valid");

                default:
                    switch (partialAttributeValue)
                    {
                        // Only an AttributeValue may be returned as partial data together with a
                        // failure status. For example, SingleResult<string> always throws here.
                        case AttributeValue _:
                            // This calls the base method directly, so a SetStatusFailure override
                            // in a derived type does not run.
                            base.SetStatusFailure(innerStatus, statusData);
                            Data = partialAttributeValue;
                            break;

                        default:
                            throw new ArgumentException("partialAttributeValue is not of type AttributeValue", nameof(partialAttributeValue));
                    }

                    break;
            }
        }

        #endregion
    }
}
