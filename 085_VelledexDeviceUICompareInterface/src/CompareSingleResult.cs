namespace Velledex.DeviceUI.Compare.Interfaces
{
    using System;
    using Velledex.CCS.Common.Status;

    /// <summary>
    /// Compare Single Result
    /// </summary>
    /// <typeparam name="T">Compare Single Result Type</typeparam>
    public class CompareSingleResult<T>
    {
        /// <summary>
        /// Represents Status of the single result of comparision
        /// </summary>
        private readonly Status status;

        /// <summary>
        /// Data of the single result of comparision
        /// </summary>
        private readonly T data;

        /// <summary>
        /// Initializes a new instance of the <see cref="CompareSingleResult{T}"/> class.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <param name="data">The data.</param>
        /// <exception cref="System.ArgumentNullException">Argument {nameof(status)} is null</exception>
        public CompareSingleResult(Status status, T data)
        {
            // Only the status is required. Data may be null or default(T), for example when the
            // status describes a failed comparison with nothing to return.
            if (status == null)
            {
                throw new ArgumentNullException(nameof(status));
            }

            this.status = status;
            // The data reference is stored, not copied. For a reference-type T, later changes to
            // that object show through Data.
            this.data = data;
        }

        /// <summary>
        /// Gets status of the single result of comparision
        /// </summary>
        /// <value>The status.</value>
        public Status Status => this.status;

        /// <summary>
        /// Gets data of the single result of comparision
        /// </summary>
        /// <value>The data.</value>
        public T Data => this.data;
    }
}
