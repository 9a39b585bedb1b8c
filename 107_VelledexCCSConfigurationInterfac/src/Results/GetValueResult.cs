using System;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    /// <summary>
    /// The Result object for the GetValue method on an IConfigurationClient.
    /// </summary>
    public class GetValueResult
    {

        public GetValueResult(Status status, Value value)
        {
            // The status is checked before assignment, so a null status throws
            // ArgumentNullException and no instance is created. The value is left unchecked, and
            // it may be null when the read failed.
            if(status == null)
            {
                throw new ArgumentNullException(nameof(status));
            }
            this.Status = status;
            this.Value = value;
        }

        /// <summary>
        /// The Status parameter of this object indicates the reason
        /// this method failed or succeeded.
        /// </summary>
        public Status Status { get; private set;}

        /// <summary>
        /// The Value attribute of this object contains the requested value.
        /// </summary>
        public Value Value { get; private set;}
    }
}
