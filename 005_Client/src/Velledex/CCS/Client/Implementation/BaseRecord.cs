namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// Abstract base class for records.
    /// </summary>
    public abstract class BaseRecord
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BaseRecord"/> class.
        /// </summary>
        protected BaseRecord()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseRecord"/> class based on Existing.
        /// </summary>
        /// <param name="cloneExisting">An Existing one to clone.</param>
        protected BaseRecord(BaseRecord cloneExisting)
        {
        }
    }
}
