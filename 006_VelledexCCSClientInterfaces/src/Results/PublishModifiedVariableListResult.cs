using System;

namespace Velledex.CCS.Client.Interfaces.Results
{
    /// <summary>
    ///     This object is returned from <see cref="IClientSubscriptionListener"/> OnPublishModifiedVariableList.   
    /// </summary>
    public class PublishModifiedVariableListResult : PublishModelResult
    {
        /// <summary>
        /// The list is not validated and may be null.
        /// </summary>
        public ResultList<IParameter> ParameterResultList { get; set; }

        /// <summary>
        /// Defaults to DateTime.MinValue if never set.
        /// </summary>
        public DateTime Timestamp { get; set; }
    }
}
