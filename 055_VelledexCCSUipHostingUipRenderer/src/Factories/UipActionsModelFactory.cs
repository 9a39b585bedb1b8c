/*
 * Wraps a DTM UI function's standard and custom action lists in a new UipActionsModel. That model
 * is tied to one system and UIP instance and shares the logger the factory was built with.
 */
using System;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.UipHosting.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Interfaces;
using Velledex.CCS.UipHosting.UipRenderer.Models;
using Fdi.Dtm.Ui;

namespace Velledex.CCS.UipHosting.UipRenderer.Factories
{
    public class UipActionsModelFactory : IUipActionsModelFactory
    {
        private readonly ILogger _logger;

        /// <summary>
        /// Only the logger is stored and checked. All other inputs arrive per call.
        /// </summary>
        public UipActionsModelFactory(ILogger logger)
        {
            if (logger == null)
            {
                throw new ArgumentNullException("logger");
            }

            _logger = logger;
        }

        public IUipActionsModel Create(IDtmUiFunction dtmUiFunction, SystemId systemId, IUipInstanceId uipInstanceId)
        {
            // Both action lists are read from dtmUiFunction at call time. The logger is the only
            // state shared across the models this factory creates.
            return new UipActionsModel(dtmUiFunction.StandardActions, dtmUiFunction.CustomActions, uipInstanceId, systemId, _logger);
        }
    }
}
