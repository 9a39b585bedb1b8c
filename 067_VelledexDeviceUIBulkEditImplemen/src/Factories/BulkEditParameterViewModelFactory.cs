namespace Velledex.DeviceUI.BulkEdit.Implementation.Factories
{
    using System;
    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.DeviceUI.BulkEdit.Implementation.ViewModels;
    using Velledex.DeviceUI.BulkEdit.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    /// <summary>
    /// Factory for IBulkEditParameterViewModel object.
    /// </summary>
    public class BulkEditParameterViewModelFactory : IBulkEditParameterViewModelFactory
    {
        /// <summary>
        /// Used only by the overload taking a raw parameter, to build the renderer view model
        /// before wrapping it.
        /// </summary>
        private readonly IParameterViewModelFactory parameterViewModelFactory;

        /// <summary>
        /// Initializes a new instance of the <see cref="BulkEditParameterViewModelFactory" /> class.
        /// </summary>
        /// <param name="parameterViewModelFactory">The parameter view model factory to use.</param>
        public BulkEditParameterViewModelFactory(
            IParameterViewModelFactory parameterViewModelFactory)
        {
            // Rejecting null here means the parameter overload never has to check this dependency.
            if (parameterViewModelFactory == null)
            {
                throw new ArgumentNullException(nameof(parameterViewModelFactory));
            }

            this.parameterViewModelFactory = parameterViewModelFactory;
        }

        /// <summary>
        /// Creates the view model.
        /// </summary>
        /// <param name="rendererParameterViewModel">The renderer parameter view model.</param>
        /// <param name="logger">The logger implementation to use.</param>
        /// <returns>IBulkEditParameterViewModel.</returns>
        public IBulkEditParameterViewModel CreateViewModel(IParameterViewModel rendererParameterViewModel, ILogger logger)
        {
            // Both arguments are checked before the view model is touched, so a null logger leaves
            // the flag unchanged.
            if (rendererParameterViewModel == null)
            {
                throw new ArgumentNullException(nameof(rendererParameterViewModel));
            }

            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            // The caller's view model is changed in place: after this call it stays flagged for
            // bulk edit even when used elsewhere.
            rendererParameterViewModel.IsForBulkEdit = true;
            return new BulkEditParameterViewModel(rendererParameterViewModel, logger);
        }

        /// <summary>
        /// Creates the view model.
        /// </summary>
        /// <param name="parameter">The parameter to be converted.</param>
        /// <param name="logger">The logger implementation to use.</param>
        /// <returns>IBulkEditParameterViewModel.</returns>
        public IBulkEditParameterViewModel CreateViewModel(IParameterBase parameter, ILogger logger)
        {
            // Checks run before the inner factory is called, so invalid input creates no view
            // model.
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }

            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            // The result is used without a null check, so the inner factory must always return a
            // view model.
            IParameterViewModel rendererParameterViewModel = this.parameterViewModelFactory.CreateParameterViewModel(parameter);

            // Set before wrapping, matching the other overload, so both paths hand back a model
            // already marked for bulk edit.
            rendererParameterViewModel.IsForBulkEdit = true;
            return new BulkEditParameterViewModel(rendererParameterViewModel, logger);
        }
    }
}
