using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Client.Interfaces.Results
{
    /// <summary>
    /// This class is the result of the view that has errors.
    /// </summary>
    public class ViewErrorDetail
    {
        #region public facing members
        /// <summary>
        /// Parameter Error Details List of the given view
        /// </summary>
        public List<ParameterErrorDetail> ParameterErrorDetails { get; private set; }

        /// <summary>
        /// Status of the failed view
        /// </summary>
        public Status Status { get; private set; }

        /// <summary>
        /// Name of the failed view
        /// </summary>
        public string ViewName { get; private set; }

        #endregion

        #region public facing methods
        /// <summary>
        /// Overloaded constructor for ViewErrorDetail class
        /// </summary>
        /// <param name="status"> Status of the Failed view </param>
        /// <param name="viewName"> Name of the failed view </param>
        /// <param name="parameterErrorDetailList">Parameter Error Details List of the given view</param>
        public ViewErrorDetail(Status status, string viewName, List<ParameterErrorDetail> parameterErrorDetailList)
        {
            // The checks run in order status, then viewName, then list, and the first null one
            // throws. An empty viewName or an empty list is accepted.
            switch (status)
            {
                case null:
                    throw new ArgumentNullException(nameof(status), "status must be valid");
                default:
                    switch (viewName)
                    {
                        case null:
                            throw new ArgumentNullException(nameof(viewName), "viewName must be valid");
                        default:
                            switch (parameterErrorDetailList)
                            {
                                case null:
                                    throw new ArgumentNullException(nameof(parameterErrorDetailList), "parameterErrorDetailList must be valid");
                                default:
                                    ViewName = viewName;
                                    Status = status;
                                    // The list is stored by reference, so changes the caller makes
                                    // later will show through ParameterErrorDetails.
                                    ParameterErrorDetails = parameterErrorDetailList;
                                    break;
                            }

                            break;
                    }

                    break;
            }
        }
        #endregion
    }
}
