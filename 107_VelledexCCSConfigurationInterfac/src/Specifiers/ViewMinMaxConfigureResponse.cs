using Velledex.CCS.Common.Actions;
using System;

namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    /// <summary>
    /// A strongly typed ViewMinMax configure response from the CoreClient.
    /// </summary>
    public class ViewMinMaxConfigureResponse
    {
        /// <summary>
        /// Gets or sets ViewMinMax Type.
        /// </summary>
        public ViewMinMaxTypeEnum ViewMinMaxType { get; private set; }
        
        /// <summary>
        /// Gets or sets Value.
        /// </summary>
        public double Value { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewMinMaxConfigureResponse" /> class.
        /// </summary>        
        /// <param name="viewMinMaxType">New Instance of type ViewMinMaxType.</param>
        /// <param name="value">Value.</param>
        public ViewMinMaxConfigureResponse(ViewMinMaxTypeEnum viewMinMaxType, double value)
        {
            // Both values are fixed here and only readable afterwards, since the setters are
            // private; no range check ties Value to the kind, so any double, including NaN or
            // infinity, is kept.
            ViewMinMaxType = viewMinMaxType;
            Value = value;
        }
    }
}
