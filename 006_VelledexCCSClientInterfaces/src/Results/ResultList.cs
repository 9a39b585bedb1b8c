using System.Collections.Generic;
using System;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Client.Interfaces.Data;

namespace Velledex.CCS.Client.Interfaces.Results
{
    /// <summary>
    /// This class is the base Multiple service request response.
    /// </summary>
    public class ResultList<T> : StatusResult
    {
        #region public members
        /// <summary>
        /// ItemsList
        /// </summary>
        public List<SingleResult<T>> ItemsList { get; private set; }
        #endregion

        #region public facing methods

        /// <summary>
        /// Constructor for the ResultList, starting with an empty items list
        /// </summary>
        public ResultList()
        {
            // Starting with an empty list lets AddSingleResult append without a null check, and
            // SetStatusFailure replaces the list with a new empty one.
            ItemsList = new List<SingleResult<T>>();
        }

        /// <summary>
        /// Sets a failure status when a complete failure is detected during the service request.
        /// This method takes an inner status, sets the outer status and clears the items list.
        /// </summary>
        /// <param name="innerStatus">
        /// The inner status.
        /// </param>
        /// <param name="statusData">
        /// The client status
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Thrown when the passed in parameter is null
        /// </exception>
        public override void SetStatusFailure(Status innerStatus, object statusData)
        {
            if (statusData == null)
            {
                throw new ArgumentNullException(nameof(statusData), "statusData must be valid");
            }

            // Call the base class to set the common data first

            base.SetStatusFailure(innerStatus, statusData);

            // Reset the items list to contain no items    
            ItemsList = new List<SingleResult<T>>();
        }

        /// <summary>
        /// Adds a new SingleResult to the ResultList result
        /// </summary>
        /// <param name="singleResult">The SingleResult to be added</param>
        /// <exception cref="ArgumentNullException">
        /// Thrown when the passed in parameter is null
        /// </exception>
        public void AddSingleResult(SingleResult<T> singleResult)
        {
            if (singleResult == null)
            {
                throw new ArgumentNullException(nameof(singleResult), "singleResult must be valid");
            }

            // Duplicates are not filtered, and items keep the order in which they were added.
            ItemsList.Add(singleResult);
        }

        #endregion
    }
}
