/*
 * Builds a WorkspaceDirector over an online HART device view, with one recording logger shared by
 * the director and its call context manager. It then checks that ending a send request begun with
 * a HART payload gives a result whose status is not successful.
 */
using DeviceHost;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Configuration.Common;
using Velledex.CCS.Fdi.Core;
using Xunit;

namespace ConfigurationManager.Tests
{
    /// <summary>137's WorkspaceDirector as 114's TransferConfigOperatorFactory builds it.</summary>
    public class WorkspaceDirectorTests
    {
        [Fact]
        public void A_send_request_ends_with_the_result_its_begin_made()
        {
            var logger = new RecordingLogger();
            var director = new WorkspaceDirector(new DeviceOnlineView(new SystemId("hart-1")), new CallContextManager(logger), new ConfigActivityManager(), logger);
            var context = new CallHandleContext(0, new DefaultCallContext(new UserContext("operator"), "test"));

            // EndSendRequest gets the IAsyncResult straight from BeginSendRequest, so under the
            // Begin/End pattern it waits for that request's result; the callback does nothing and
            // the state is null.
            var result = director.EndSendRequest(director.BeginSendRequest(new HartSendRequestPayload(3, 0), context, ar => { }, null));

            Assert.NotNull(result);
            Assert.False(result.Status.IsSuccessful);
        }
    }
}
