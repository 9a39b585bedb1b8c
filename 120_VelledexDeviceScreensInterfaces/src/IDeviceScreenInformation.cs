/*
 * Describes what to open and how: the device nodes, starting page, function-block display,
 * high-latency flags, default menu source, model context and factory, and trace level. It also
 * carries the call context, close and latency notifier, protocol, screen type, toolbar and snap-on
 * switch. OpenDeviceScreen consumes it.
 */
namespace Velledex.DeviceScreens.Interfaces
{
	using System.Collections.Generic;
	using Velledex.CCS.Client.Interfaces;
	using Velledex.CCS.Common.Contexts;
	using Velledex.Utilities.Common;
	using Velledex.CCS.Common.Data;

    public interface IDeviceScreenInformation
    {
        /// <summary>
        /// DeviceNodes is the only get-only member, so callers fill the returned list rather than
        /// replacing it.
        /// </summary>
        List<INodeDetails> DeviceNodes { get; }

        Page SelectedPage { get; set; }

        bool ShowFunctionBlocks { get; set; }

        bool IsHighLatencyDevice { get; set; }

        bool ShouldShowHighLatencyWarning { get; set; }

        MenuSourceType DefaultMenuSource { get; set; }

        IModelContext ModelContext { get; set; }

        DeviceScreenTraceLevel TraceLevel { get; set; }

        CallContext CallContext { get; set; }

        IDeviceScreenNotifierCallback DeviceScreenNotifierCallback { get; set; }

        IModelFactory ModelFactory { get; set; }

        Protocol DeviceProtocol { get; set; }

        DeviceScreenType DeviceScreenType { get; set; }

        IDeviceScreenToolbar Toolbar { get; set; }

        bool IsSnapOnsEnabled { get; set; }
    }
}
