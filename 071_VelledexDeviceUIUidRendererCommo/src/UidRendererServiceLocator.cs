/*
 * Holds one process-wide set of rendering services: the main and parameter view model factories, a
 * size formatter for complex items, a vertical-parameter flag and a logger. Initialize builds the
 * shared instance from the caller's services and replaces any earlier one. Instance hands that
 * instance out. The table processor reaches the main factory through Instance, so Initialize has
 * to run before any such use.
 */
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using System;

namespace Velledex.DeviceUI.UidRenderer.Common
{
    public class UidRendererServiceLocator
    {
        /// <summary>
        /// Set by Initialize, and replaced by each later call to it.
        /// </summary>
        private static UidRendererServiceLocator _serviceLocator;
        private readonly MainItemViewModelFactory _mainItemViewModelFactory;
        private readonly ParameterViewModelFactory _parameterViewModelFactory;
        private ISizeFormatter<ushort, ushort, HeightAndWidthEnum> _complexItemSizeFormatter;
        /// <summary>
        /// Passed through unchanged. Unlike the service arguments, it has no null check.
        /// </summary>
        private bool _shouldShowVerticalParameters;
        private ILogger _logger;

        public MainItemViewModelFactory MainItemViewModelFactory
        {
            get { return _mainItemViewModelFactory; }
        }

        public ParameterViewModelFactory ParameterViewModelFactory
        {
            get { return _parameterViewModelFactory; }
        }

        public ISizeFormatter<ushort, ushort, HeightAndWidthEnum> ComplexItemSizeFormatter
        {
            get { return _complexItemSizeFormatter; }
        }

        public bool ShouldShowVerticalParameters
        {
            get { return _shouldShowVerticalParameters; }
        }

        public ILogger Logger
        {
            get { return _logger; }
        }

        /// <summary>
        /// Private, so instances come only from Initialize or the Instance getter. All four
        /// reference arguments must be non-null, while the flag may take either value.
        /// </summary>
        private UidRendererServiceLocator(MainItemViewModelFactory mainViewModelFactory, ParameterViewModelFactory parameterViewModelFactory, ISizeFormatter<ushort, ushort, HeightAndWidthEnum> complexItemSizeFormatter, bool shouldShowVerticalParameters, ILogger logger)
        {
            if (mainViewModelFactory == null)
            {
                throw new ArgumentNullException("mainViewModelFactory");
            }
            if (parameterViewModelFactory == null)
            {
                throw new ArgumentNullException("parameterViewModelFactory");
            }
            if (complexItemSizeFormatter == null)
            {
                throw new ArgumentNullException("complexItemSizeFormatter");
            }
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            this._mainItemViewModelFactory = mainViewModelFactory;
            this._parameterViewModelFactory = parameterViewModelFactory;
            this._complexItemSizeFormatter = complexItemSizeFormatter;
            this._shouldShowVerticalParameters = shouldShowVerticalParameters;
            this._logger = logger;
        }

        /// <summary>
        /// Returns the instance last set by Initialize. It should be read only after Initialize has
        /// run.
        /// </summary>
        public static UidRendererServiceLocator Instance
        {
            get
            {
                if (_serviceLocator == null)
                {
                    _serviceLocator = new UidRendererServiceLocator(null,null,null, true, null);
                }

                return _serviceLocator;
            }
        }

        /// <summary>
        /// Replaces the shared instance on every call. Objects that already took services from the
        /// earlier instance keep them, while later reads of Instance get the new set.
        /// </summary>
        public static void Initialize(MainItemViewModelFactory mainViewModelFactory, ParameterViewModelFactory parameterViewModelFactory, ISizeFormatter<ushort, ushort, HeightAndWidthEnum> complexItemSizeFormatter, bool shouldShowVerticalParameters, ILogger logger)
        {
            // Only these two arguments are checked here. A null parameter factory or size
            // formatter is still rejected by the constructor.
            if (mainViewModelFactory == null)
            {
                throw new ArgumentNullException("mainViewModelFactory");
            }

            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }
            _serviceLocator = new UidRendererServiceLocator(mainViewModelFactory, parameterViewModelFactory, complexItemSizeFormatter, shouldShowVerticalParameters, logger);
        }
    }
}
