// Stand-in for Fdi.Dtm.Ui.IDtmUiFunction and its delegates (FDI host libraries): what a UIP's
// entry class offers the host. The host calls Init with the device access and the frame, the UIP
// asks to be closed through the CloseMeRequestHandler, and the host closes it with
// BeginClose/EndClose, getting progress through the ProgressCallback.
using System;
using System.Globalization;
using Fdi.DeviceAccess;
using Fdi.Frame;

namespace Fdi.Dtm.Ui
{
    /// <summary>The UIP asks the host to close it.</summary>
    public delegate void CloseMeRequestHandler();

    /// <summary>The UIP reports the progress of a long-running operation (its close).</summary>
    public delegate void ProgressCallback(ProgressInfo progressInfo);

    public interface IDtmUiFunction
    {
        IApplicationSpecificActions CustomActions { get; }

        IStandardActions StandardActions { get; }

        string SystemGuiLabel { get; set; }

        TraceEventTypes TraceLevel { get; set; }

        void Init(IDeviceAccess deviceAccess, IFrame frame, CloseMeRequestHandler closeMeRequestCallback, Context context, RegionInfo currentCountry, CultureInfo currentCulture);

        IAsyncResult BeginClose(ProgressCallback progress, AsyncCallback callback, object asyncState);

        void EndClose(IAsyncResult asyncResult);
    }
}
