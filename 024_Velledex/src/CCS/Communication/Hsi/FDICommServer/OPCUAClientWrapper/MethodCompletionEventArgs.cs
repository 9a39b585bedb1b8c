using System;


using Opc.Ua;

namespace Velledex.CCS.Communication.Hsi.FDICommServer.OPCUAClientWrapper
{
    /// <summary>
    /// The call event arguments.
    /// </summary>
    public class MethodCompletionEventArgs : System.EventArgs
    {
        /// <summary>
        /// The result status code. 
        /// </summary>
        public StatusCode Result;

        /// <summary>
        /// Output parameters.
        /// </summary>
        public VariantCollection OutputParameters
        {
            get { return _outputParameters; }
        }

        /// <summary>
        /// The identifier supplied with the call.
        /// </summary>
        public object Identifier
        {
            get { return _identifier; }
        }

        #region Private members

        /// <summary>
        /// The InvokeMethod result output parameters. 
        /// </summary>
        private readonly VariantCollection _outputParameters;

        /// <summary>
        /// The identifier supplied with the call.
        /// </summary>
        private readonly object _identifier;

        #endregion // Private members

        #region Internal Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MethodCompletionEventArgs"/> class.
        /// </summary>
        /// <param name="identifier">The identifier.</param>
        /// <param name="outputParameters">The output parameters.</param>
        /// <param name="result">The result.</param>
        internal MethodCompletionEventArgs(
        VariantCollection outputParameters, 
        StatusCode result, 
        object identifier)
        {
            
            // The collection reference is stored as given, not copied, so a null passed here is
            // returned unchanged by OutputParameters and later changes to the caller's collection
            // show through.
            this._outputParameters = outputParameters;
            // Result is a public field, so handlers can overwrite it after construction, unlike
            // the read-only output parameters and identifier.
            this.Result = result;
            // Stored untouched and compared by nothing here; matching it to the original request
            // is left to the event's consumer.
            this._identifier = identifier;


        }

        #endregion
    }

}
