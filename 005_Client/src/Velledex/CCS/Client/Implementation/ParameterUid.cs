/*
 * Presents a parameter node in a UID, with the element's display-label, display-value and
 * display-unit flags and its variable type. One constructor reads these from a parameter element
 * through the result converter; the other takes a node id and a given variable type and fills the
 * three flags with a client status saying the item is not available. ToResult turns whichever kind
 * of object a field holds into a typed SingleResult.
 */
using System;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.InformationModel.Data;
using Velledex.CCS.InformationModel.Interfaces;

namespace Velledex.CCS.Client.Implementation
{
    /// <summary>
    /// A parameter shown in a UID: the parameter node, with the element's display flags and
    /// variable type. Built from a "Parameter" element, or from a node id and variable type
    /// (waveform points), which carry no display flags.
    /// </summary>
    public class ParameterUid : ParameterBase, IUidParameter
    {
        private readonly IUidResultConverter converter;
        private readonly object displayLabel;
        private readonly object displayValue;
        private readonly object displayUnits;
        /// <summary>
        /// Each of these fields may hold a Status, a value already of its type, or a converter
        /// result; ToResult tells them apart.
        /// </summary>
        private readonly object variableType;

        public ParameterUid(ParameterT parameterT, IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager,
            IModelContext modelContext, IActionFactory actionFactory, IUidResultConverter uidResultConverter, ILogger logger,
            IWriteAsOneParameterFactory writeAsOneParameterFactory, SystemId systemId)
            : base(new NodeId((parameterT ?? throw new ArgumentNullException(nameof(parameterT))).GetNodeIdString()), activityManager, subscriptionActivityManager, modelContext, actionFactory, logger, writeAsOneParameterFactory, systemId)
        {
            // The converter is required here because all four fields are filled through it and
            // later unpacked by it.
            converter = uidResultConverter ?? throw new ArgumentNullException(nameof(uidResultConverter));
            displayLabel = converter.ConvertFromFunc(parameterT.GetDisplayLabel, modelContext, systemId);
            displayValue = converter.ConvertFromFunc(parameterT.GetDisplayValue, modelContext, systemId);
            displayUnits = converter.ConvertFromFunc(parameterT.GetDisplayUnits, modelContext, systemId);
            variableType = converter.ConvertFromFunc(parameterT.GetVariableType, modelContext, systemId);
        }

        public ParameterUid(NodeId nodeId, VariableTypeEnum variableType, IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager,
            IModelContext modelContext, IActionFactory actionFactory, ILogger logger, IWriteAsOneParameterFactory writeAsOneParameterFactory, SystemId systemId)
            : base(nodeId, activityManager, subscriptionActivityManager, modelContext, actionFactory, logger, writeAsOneParameterFactory, systemId)
        {
            // The variable type is stored as the raw enum value, which ToResult returns directly.
            this.variableType = variableType;
            // One shared status is used for the three flags this constructor is not given; the
            // converter field stays null, and ToResult never reaches it for these fields.
            Status notGiven = new Status(ClientStatus.ItemIsNotAvailable, StatusType.Client, false);
            displayLabel = notGiven;
            displayValue = notGiven;
            displayUnits = notGiven;
        }

        /// <inheritdoc />
        public SingleResult<bool> GetDisplayLabel() => ToResult<bool>(displayLabel);

        /// <inheritdoc />
        public SingleResult<bool> GetDisplayValue() => ToResult<bool>(displayValue);

        /// <inheritdoc />
        public SingleResult<bool> GetDisplayUnits() => ToResult<bool>(displayUnits);

        /// <inheritdoc />
        public SingleResult<VariableTypeEnum> GetVariableType() => ToResult<VariableTypeEnum>(variableType);

        private SingleResult<T> ToResult<T>(object value)
        {
            // A stored Status is checked first, so it is reported as a failure with
            // ItemIsNotAvailable and never handed to the converter.
            if (value is Status status)
            {
                return new SingleResult<T>(status, ClientStatus.ItemIsNotAvailable);
            }
            // A value already of type T, such as the enum stored by the node-id constructor, is
            // wrapped as a success without the converter.
            if (value is T typed)
            {
                return new SingleResult<T>(typed);
            }
            // Anything else is left for the converter to unpack, which the element-built fields
            // rely on; this path needs the converter to be set.
            return converter.ConvertToSingleResult<T>(value);
        }
    }
}
