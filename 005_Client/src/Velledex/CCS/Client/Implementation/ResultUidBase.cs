using System;
using Velledex.CCS.Client.Interfaces;

namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// Holds the result converter for any UID instance that returns client results.
    /// </summary>
    public class ResultUidBase : IUidBase
    {
        /// <summary>Instance of UidResultConverter.</summary>
        private IUidResultConverter _uidResultConverter;

        /// <summary>
        /// Creates a new instance of ResultUidBase.
        /// </summary>
        /// <param name="uidResultConverter">A reference to the uid converter</param>
        protected ResultUidBase(IUidResultConverter uidResultConverter)
        {
            // Rejecting null here lets derived classes use GetResultConverter without checking;
            // the field is assigned nowhere else.
            if (uidResultConverter == null)
            {
                throw new ArgumentNullException(nameof(uidResultConverter), "Must provide a valid uidResultConverter");
            }

            _uidResultConverter = uidResultConverter;
        }

        /// <summary>The converter from internal results to client results.</summary>
        protected IUidResultConverter GetResultConverter() => _uidResultConverter;
    }
}
