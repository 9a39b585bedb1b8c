/*
 * Tests how DeviceScreenErrorHandler routes an error by its disposition: which messages the host
 * member receives, what the error object carries, and the log text it writes and keeps as
 * ExceptionMessageReThrow. A second test shows that content launched as a sub-window gets its
 * errors and clears directly. Embedded content's clear goes to the host instead, with that content
 * as parent. The constructor registers the host on a fresh messenger and sets the device tag that
 * the logged text includes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Interfaces;
using Xunit;

namespace DeviceScreensCommon.Tests
{
    public class DeviceScreenErrorHandlerTests
    {
        private readonly DeviceMessenger messenger = new DeviceMessenger();
        private readonly Member host = new Member(MessengerName.DeviceScreenHost);
        private readonly ListLogger logger = new ListLogger();
        private readonly DeviceScreenErrorHandler handler;

        public DeviceScreenErrorHandlerTests()
        {
            messenger.Register(host);
            handler = new DeviceScreenErrorHandler(logger, messenger) { DeviceTag = "PT-301" };
        }

        /// <summary>
        /// Each disposition is paired with the message types the host should get, space-separated
        /// and in order; an empty string means the host gets nothing. For example, Terminate sends
        /// HandleError and then CloseMainWindow.
        /// </summary>
        public static IEnumerable<object[]> Routes => new[]
        {
            new object[] { ErrorDisposition.ReThrow, "HandleError" },
            new object[] { ErrorDisposition.Clear, "ClearError" },
            new object[] { ErrorDisposition.Terminate, "HandleError CloseMainWindow" },
            new object[] { ErrorDisposition.ReloadScreen, "HandleError" },
            new object[] { ErrorDisposition.Log, "" },
            new object[] { ErrorDisposition.Block, "" },
        };

        [Theory]
        [MemberData(nameof(Routes))]
        public void HandleError_RoutesEachDispositionToTheHostAndLogsIt(ErrorDisposition disposition, string sent)
        {
            handler.HandleError("Screen", "Save", "write refused", new InvalidOperationException("busy"), disposition);

            // The received types are joined the same way as the expected string, so both their
            // order and their count must match.
            Assert.Equal(sent, string.Join(" ", host.Received.Select(r => r.Type)));
            // The first received message that is an error object, or null when nothing was sent,
            // which is why the checks below are guarded.
            var error = host.Received.Select(r => r.Message).OfType<IDeviceScreenError>().FirstOrDefault();
            if (sent.Length > 0)
            {
                Assert.Equal(disposition, error.Disposition);
                Assert.Equal("write refused", error.ErrorDescription);
            }

            string logged = logger.Entries.Single().Message.ToString();
            // The log text is the description, a blank line, and then the device tag, class,
            // method and exception message on separate lines; only this start is fixed.
            Assert.StartsWith("write refused\n\nDevice Tag PT-301\nClass Name Screen\nMethod Name Save\nException busy", logged);
            // The handler keeps that same text as ExceptionMessageReThrow.
            Assert.Equal(logged, handler.ExceptionMessageReThrow);
        }

        [Fact]
        public void ErrorsOfASubWindow_GoToTheSubWindowNotTheHost()
        {
            var subWindow = new SubWindow { IsLaunchedAsSubWindow = true };
            var embedded = new SubWindow { IsLaunchedAsSubWindow = false };

            // These calls carry no exception and pass the content instead: the sub-window's
            // ReThrow arrives through HandleSubWindowError and its Clear through
            // HandleSubWindowClearError.
            handler.HandleError("Screen", "Save", "write refused", ErrorDisposition.ReThrow, subWindow);
            handler.HandleError("Screen", "Save", "cleared", ErrorDisposition.Clear, subWindow);
            // The same Clear on content not launched as a sub-window bypasses that content and
            // reaches the host.
            handler.HandleError("Screen", "Save", "cleared", ErrorDisposition.Clear, embedded);

            Assert.Equal("write refused", subWindow.Errors.Single().ErrorDescription);
            Assert.Equal("cleared", subWindow.Cleared.Single().ErrorDescription);
            Assert.Empty(embedded.Cleared);
            // The host's clear message names the embedded content as its ParentViewModel.
            Assert.Same(embedded, ((IDeviceScreenError)host.Received.Single(r => r.Type == MessageType.ClearError).Message).ParentViewModel);
        }

        /// <summary>
        /// Content that records the errors and clears routed to it; its other members do nothing.
        /// </summary>
        private sealed class SubWindow : IContent, ISubWindowContent
        {
            public readonly List<IDeviceScreenError> Errors = new List<IDeviceScreenError>();
            public readonly List<IDeviceScreenError> Cleared = new List<IDeviceScreenError>();

            public bool IsLaunchedAsSubWindow { get; set; }
            public string SubWindowLabel => "Setup";
            public bool IsModal { get; set; }
            public bool IsRendererFailed => false;
            /// <summary>
            /// RendererErrorList is the same list as Errors, so errors added either way show in
            /// both.
            /// </summary>
            public List<IDeviceScreenError> RendererErrorList => Errors;
            public List<IDeviceScreenAction> DeviceScreenActionsList => new List<IDeviceScreenAction>();
            public IDeviceScreenSubWindowCallBack DeviceScreenSubWindowCallBack { get; set; }
            public void SetBusyStatus(string statusMessage) { }
            public void CancelBusyStatus() { }
            public void HandleSubWindowError(IDeviceScreenError deviceScreenError) => Errors.Add(deviceScreenError);
            public void HandleSubWindowClearError(IDeviceScreenError deviceScreenError) => Cleared.Add(deviceScreenError);
            public void OnSubWindowClosing(object sender, CancelEventArgs e) { }
            public void UpdateDeviceStatus(DeviceScreenStatus status) { }
            public void TryClose(IAsyncResult asyncResult = null) { }
        }
    }
}
