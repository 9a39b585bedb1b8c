using Velledex.CCS.Common.Status;

namespace Velledex.CCS.Configuration.Interfaces.Results
{
    /// <summary>
    /// The Result object for the InvokeAction method on an IConfigurationClient. 
    /// Result object must be tied to an ActionResponse object.
    /// </summary>
    public class InvokeActionResponseResult
    {
        /// <summary>
        /// The Status parameter of this object indicates the reason
        /// this method failed or succeeded. 
        /// </summary>
        public Status Status { get; set; }
    }
}
