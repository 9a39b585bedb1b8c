using Velledex.CCS.Common.Data.ValueData;

namespace Velledex.CCS.InformationModel.Interfaces.Results
{
    /// <summary>
    /// One requested variable's outcome. It carries no status of its own, so success is read from
    /// the owning SendRequestResult.
    /// </summary>
    public class SendRequestVariableResult
    {
        private string browsePath;
        private Value value;
        /// <summary>
        /// Leaves both BrowsePath and Value null. The empty-path convention holds only if a
        /// producer sets it.
        /// </summary>
        public SendRequestVariableResult()
        {
        }

        /// <summary>
        /// The browsepath of the requested variable. No guarantee of a
        /// particular path specifier though implementations should use or at
        /// least accept forward slash format. Empty if a variable was not
        /// requested.
        /// </summary>
        public string BrowsePath
        {
            get
            {
                return this.browsePath;
            }

            // Stored as given, with no normalising of separators, so callers comparing paths must
            // allow for either format.
            set
            {
                this.browsePath = value;
            }
        }

        /// <summary>
        /// The value of the requested variable. Null if a variable was not
        /// requested.
        /// </summary>
        public Value Value
        {
            get
            {
                return this.value;
            }

            set
            {
                this.value = value;
            }
        }
    }
}
