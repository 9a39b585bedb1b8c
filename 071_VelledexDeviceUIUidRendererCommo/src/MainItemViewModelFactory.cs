namespace Velledex.DeviceUI.UidRenderer.Common
{
    #region Usings

    using System;
    using Velledex.CCS.Client.Interfaces;
    using Velledex.CCS.Common.Data;
    using Velledex.CCS.Common.Logging.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
    using Velledex.DeviceUI.UidRenderer.Interfaces;

    #endregion

    /// <summary>
    /// Default Factory for ItemViewModels
    /// </summary>
    public class MainItemViewModelFactory : IMainItemViewModelFactory
    {
        #region Fields

        /// <summary>
        /// The logger
        /// </summary>
        private static ILogger logger;

        /// <summary>
        /// The row break type
        /// </summary>
        private const string RowBreakType = "RowBreak";

        /// <summary>
        /// The tab control type
        /// </summary>
        private const string TabControlType = "TabControl";

        /// <summary>
        /// The item view model factory registry
        /// </summary>
        private readonly ItemViewModelFactoryRegistryBase<Type, IItemViewModelFactory<IUidBase>> itemViewModelFactoryRegistry;

        /// <summary>
        /// The chart view model factory registry
        /// </summary>
        private readonly IChartViewModelFactoryRegistry chartViewModelFactoryRegistry;

        /// <summary>
        /// The Waveform view model factory registry
        /// </summary>
        private readonly IWaveformViewModelFactoryRegistry waveformViewModelFactoryRegistry;

        /// <summary>
        /// The parameter view model factory registry
        /// </summary>
        private readonly ParameterItemViewModelFactoryRegistry parameterViewModelFactoryRegistry;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MainItemViewModelFactory" /> class.
        /// </summary>
        /// <param name="itemViewModelFactoryRegistry">The item view model factory registry.</param>
        /// <param name="chartViewModelFactoryRegistry">Chart view model factory registry.</param>
        /// <param name="waveformViewModelFactoryRegistry">Waveform view model factory registry.</param>
        /// <param name="parameterViewModelFactoryRegistry">Parameter view model factory registry.</param>
        /// <param name="logger">Logger implementation for debugging</param>
        /// <exception cref="System.ArgumentNullException">
        /// itemViewModelFactoryRegistry
        /// or
        /// chartViewModelFactoryRegistry
        /// or
        /// parameterViewModelFactoryRegistry
        /// or
        /// waveformViewModelFactoryRegistry
        /// or
        /// logger
        /// </exception>
        public MainItemViewModelFactory(
            ItemViewModelFactoryRegistryBase<Type, IItemViewModelFactory<IUidBase>> itemViewModelFactoryRegistry,
            IChartViewModelFactoryRegistry chartViewModelFactoryRegistry,
            IWaveformViewModelFactoryRegistry waveformViewModelFactoryRegistry,
            ParameterItemViewModelFactoryRegistry parameterViewModelFactoryRegistry,
            ILogger logger)
        {
            if (itemViewModelFactoryRegistry == null)
            {
                throw new ArgumentNullException("itemViewModelFactoryRegistry");
            }

            if (chartViewModelFactoryRegistry == null)
            {
                throw new ArgumentNullException("chartViewModelFactoryRegistry");
            }

            if (parameterViewModelFactoryRegistry == null)
            {
                throw new ArgumentNullException("parameterViewModelFactoryRegistry");
            }

            if (waveformViewModelFactoryRegistry == null)
            {
                throw new ArgumentNullException("waveformViewModelFactoryRegistry");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            this.itemViewModelFactoryRegistry = itemViewModelFactoryRegistry;
            this.chartViewModelFactoryRegistry = chartViewModelFactoryRegistry;
            this.waveformViewModelFactoryRegistry = waveformViewModelFactoryRegistry;
            this.parameterViewModelFactoryRegistry = parameterViewModelFactoryRegistry;
            // The logger field is static, so each new instance replaces the logger for every
            // instance of this class.
            MainItemViewModelFactory.logger = logger;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates an item view model corresponding to the given UID object.
        /// </summary>
        /// <param name="uid">The UID object.</param>
        /// <returns>
        /// An item view model
        /// </returns>
        /// <exception cref="System.ArgumentException">uid is NULL!</exception>
        public IItemViewModel CreateItemViewModel(IUidBase uid)
        {
            IItemViewModel viewModel;
            if (uid == null)
            {
                throw new ArgumentException("uid is NULL!");
            }

            // For each derived UID type implement a factory that builds the associated item view model for the UID.
            if (uid is IUidParameter)
            {
                // Parameters are tested first, so an item that also implements one of the later
                // interfaces is still built as a parameter. The cast requires every IUidParameter
                // to also be an IParameterBase, or it throws InvalidCastException.
                viewModel = this.CreateItemViewModel((IParameterBase)uid);
            }
            else if (uid is IUidChart)
            {
                // Charts and waveforms go to their own registries. The type-keyed registry is used
                // only for the kinds that follow.
                viewModel = this.chartViewModelFactoryRegistry.CreateViewModel(uid as IUidChart);
            }
            else if (uid is IUidText)
            {
                // Branch order sets priority. An item that implements several of these interfaces
                // takes the first match, so reordering the branches can change which factory
                // builds it.
                viewModel = this.itemViewModelFactoryRegistry.GetViewModelFactory(typeof(IUidText)).CreateItemViewModel(uid);
            }
            else if (uid is IUidPlugin)
            {
                viewModel = this.itemViewModelFactoryRegistry.GetViewModelFactory(typeof(IUidPlugin)).CreateItemViewModel(uid);
            }
            else if (uid is IUidWindow)
            {
                viewModel = this.itemViewModelFactoryRegistry.GetViewModelFactory(typeof(IUidWindow)).CreateItemViewModel(uid);
            }
            else if (uid is IUidDialog)
            {
                viewModel = this.itemViewModelFactoryRegistry.GetViewModelFactory(typeof(IUidDialog)).CreateItemViewModel(uid);
            }
            else if (uid is IUidEditDisplay)
            {
                viewModel = this.itemViewModelFactoryRegistry.GetViewModelFactory(typeof(IUidEditDisplay)).CreateItemViewModel(uid);
            }
            else if (uid is IUidMenu)
            {
                viewModel = this.itemViewModelFactoryRegistry.GetViewModelFactory(typeof(IUidMenu)).CreateItemViewModel(uid);
            }
            else if (uid is IUidPage)
            {
                viewModel = this.itemViewModelFactoryRegistry.GetViewModelFactory(typeof(IUidPage)).CreateItemViewModel(uid);
            }
            else if (uid is IUidGroup)
            {
                viewModel = this.itemViewModelFactoryRegistry.GetViewModelFactory(typeof(IUidGroup)).CreateItemViewModel(uid);
            }
            else if(uid is IUidTable)
            {
                viewModel = this.itemViewModelFactoryRegistry.GetViewModelFactory(typeof(IUidTable)).CreateItemViewModel(uid);
            }
            else if (uid is IUidGraph)
            {
                viewModel = this.itemViewModelFactoryRegistry.GetViewModelFactory(typeof(IUidGraph)).CreateItemViewModel(uid);
            }
            else if (uid is IUidGrid)
            {
                viewModel = this.itemViewModelFactoryRegistry.GetViewModelFactory(typeof(IUidGrid)).CreateItemViewModel(uid);
            }
            else if (uid is IUidAxis)
            {
                viewModel = this.itemViewModelFactoryRegistry.GetViewModelFactory(typeof(IUidAxis)).CreateItemViewModel(uid);
            }
            else if (uid is IUidRowBreak)
            {
                viewModel = this.itemViewModelFactoryRegistry.GetViewModelFactory(typeof(IUidRowBreak)).CreateItemViewModel(uid);
            }
            else if (uid is IUidColumnBreak)
            {
                viewModel = this.itemViewModelFactoryRegistry.GetViewModelFactory(typeof(IUidColumnBreak)).CreateItemViewModel(uid);
            }
            else if (uid is IUidAction)
            {
                viewModel = this.itemViewModelFactoryRegistry.GetViewModelFactory(typeof(IUidAction)).CreateItemViewModel(uid);
            }
            else if (uid is IUidImage)
            {
                viewModel = this.itemViewModelFactoryRegistry.GetViewModelFactory(typeof(IUidImage)).CreateItemViewModel(uid);
            }
            else if (uid is IUidSource)
            {
                viewModel = this.itemViewModelFactoryRegistry.GetViewModelFactory(typeof(IUidSource)).CreateItemViewModel(uid);
            }
            else if (uid is IUidBaseWaveform)
            {
                // A waveform is reached only if no earlier interface matched.
                viewModel = this.waveformViewModelFactoryRegistry.CreateViewModel(uid as IUidBaseWaveform);
            }
            else
            {
                // Any other item kind fails here, so a new kind needs both a branch and a
                // registered factory.
                throw new Exception("Item type does not have a corresponding registered ViewModel factory...");
            }

            return viewModel;
        }

        /// <summary>
        /// Creates an item view model corresponding to the given CCS item.
        /// </summary>
        /// <param name="itemToCreate">The CCS item.</param>
        /// <returns>
        /// An item view model
        /// </returns>
        public IItemViewModel CreateItemViewModel(string itemToCreate)
        {
            IItemViewModel viewModel;

            // For each derived CCS type implement a factory that builds the associated item view model for the UID.
            if (itemToCreate == RowBreakType)
            {
                // The string "RowBreak" maps to the IUidRowBreak factory. The factory is called
                // with null, so it must build a view model without a UID item.
                viewModel = this.itemViewModelFactoryRegistry.GetViewModelFactory(typeof(IUidRowBreak)).CreateItemViewModel(null);
            }
            else if (itemToCreate == TabControlType)
            {
                // ITabControlViewModel is used as a registry key even though it is not a UID type,
                // so a factory must be registered under that exact Type.
                viewModel = this.itemViewModelFactoryRegistry.GetViewModelFactory(typeof(ITabControlViewModel)).CreateItemViewModel(null);
            }
            else
            {
                // Unknown strings, including null, return null instead of throwing, unlike the UID
                // overload.
                viewModel = null;
            }

            return viewModel;
        }

        /// <summary>
        /// Creates an item view model corresponding to the given CCS item.
        /// </summary>
        /// <param name="uid">The CCS item.</param>
        /// <returns>
        /// An item view model
        /// </returns>
        /// <exception cref="System.ArgumentException">uid is NULL!</exception>
        public IItemViewModel CreateItemViewModel(IParameterBase uid)
        {
            IItemViewModel viewModel;
            if (uid == null)
            {
                throw new ArgumentException("uid is NULL!");
            }

            var typeResult = uid.GetAttribute("VariableType");
            // A missing result, a missing status, or an unsuccessful status all yield null.
            // Callers must handle a null view model for parameters.
            if ((typeResult != null) && (typeResult.Status != null) && typeResult.Status.IsSuccessful)
            {
                // The cast assumes Data.Value holds a boxed VariableTypeEnum. Any other boxed type
                // throws InvalidCastException.
                var variableType = (VariableTypeEnum)typeResult.Data.Value;
                // A variable type with no registered factory throws KeyNotFoundException instead
                // of returning null.
                var factory = this.parameterViewModelFactoryRegistry.GetViewModelFactory(variableType);
                // The factory receives the type that was already read, so it does not need to
                // query the attribute again.
                var parameterInfoSpecifier = new ParameterInfoSpecifier { VariableType = variableType, ParameterNode = uid};
                viewModel = factory.CreateItemViewModel(parameterInfoSpecifier);
            }
            else
            {
                viewModel = null;
            }
            
            return viewModel;
        }

        #endregion
    }
}
