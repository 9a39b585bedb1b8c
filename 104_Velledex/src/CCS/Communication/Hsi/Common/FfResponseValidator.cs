namespace Velledex.CCS.Communication.Hsi.Common
{
    using System;
    using Velledex.CCS.Communication.Hsi.Interfaces;

    /// <summary>
    /// FF Response Validator.
    /// </summary>
    public class FfResponseValidator : IResponseValidator
    {
        /// <summary>
        /// Check for a completion state.
        /// </summary>
        /// <param name="hostSpecifier">Host Specifier.</param>
        /// <returns>The completion state of the request.</returns>
        /// <exception cref="System.ArgumentNullException">Null hostSpecifierBase.</exception>
        public HsiRequestCompletion EvaluateResponse(HostSpecifierBase hostSpecifier)
        {
            if (null == hostSpecifier)
            {
                throw new ArgumentNullException(nameof(hostSpecifier));
            }

            // The validator reads the completion state already stored on the specifier and
            // performs no checks of its own. A specifier that is not an FfHostSpecifierBase throws
            // InvalidCastException.
            return ((FfHostSpecifierBase)hostSpecifier).FfCompletionState;
        }
    }
}
