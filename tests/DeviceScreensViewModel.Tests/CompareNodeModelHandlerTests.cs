/*
 * Checks that the compare handler forwards edit, save and cancel to both of its sides and merges
 * their outcomes. One failing side makes the combined edit status fail. Save returns each side's
 * results in left-then-right order. Cancel still reaches both sides. Each side is one Moq mock
 * that serves both the node-handler and the editable-handler interface, so the compare handler can
 * treat it as either.
 */
using System.Collections.Generic;
using Moq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.DeviceModel.Core.Interfaces;
using Velledex.DeviceScreens.Common;
using Velledex.DeviceScreens.Common.Interfaces;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceScreens.ViewModel.NodeModelHandler;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Xunit;

namespace DeviceScreensViewModel.Tests
{
    public class CompareNodeModelHandlerTests
    {
        /// <summary>
        /// Builds a side already in edit state whose edit and cancel return the given statuses. Its
        /// save answers with one result carrying this side's node details, so saved results can be
        /// traced back to their side.
        /// </summary>
        private static Mock<IDeviceNodeModelHandler> Side(Status editStatus, Status cancelStatus)
        {
            var side = new Mock<IDeviceNodeModelHandler>();
            INodeDetails details = Mock.Of<INodeDetails>();
            side.SetupGet(h => h.NodeDetails).Returns(details);
            side.Setup(h => h.IsInEditState()).Returns(true);
            var editable = side.As<IEditableNodeModelHandler>();
            editable.Setup(h => h.EnterEditModeAsync()).ReturnsAsync(editStatus);
            editable.Setup(h => h.CancelChangesAsync()).ReturnsAsync(cancelStatus);
            // The setup matches only the exact reason "reason", so the test must save with that
            // same string.
            editable.Setup(h => h.SaveChangesAsync("reason")).ReturnsAsync(new List<ExitEditModeResultWrapper> { new ExitEditModeResultWrapper(details, null, Mock.Of<ILogger>()) });
            return side;
        }

        private static CompareNodeModelHandler Handler(IDeviceNodeModelHandler left, IDeviceNodeModelHandler right)
        {
            return new CompareNodeModelHandler(left, right, Mock.Of<INodeModelHandlerFactory>(), Mock.Of<INodeModelFactory>(), Mock.Of<IModelContext>(),
                Mock.Of<ILogger>(), Mock.Of<IDeviceScreenErrorHandler>(), Mock.Of<IDeviceScreenAccessServices>(), Mock.Of<IContainerDefaultLabelProvider>(),
                Mock.Of<IDeviceTypeInfoProvider>(), Mock.Of<IDeviceModelAdministrator>(), Mock.Of<IDeviceConnectionStatusServiceAdministrator>());
        }

        [Fact]
        public void EditSaveAndCancel_GoToBothSides_AndAFailingSideFailsTheWhole()
        {
            var left = Side(Status.CreateSuccessStatus(), Status.CreateSuccessStatus());
            // The right side answers the edit with a Communication status built with false, making
            // it the failing side.
            var right = Side(new Status(null, StatusType.Communication, false), Status.CreateSuccessStatus());
            var handler = Handler(left.Object, right.Object);

            // .Result blocks the thread, but every mocked call returns a task that has already
            // finished.
            Status edit = handler.EnterEditModeAsync().Result;
            List<ExitEditModeResultWrapper> saved = handler.SaveChangesAsync("reason").Result;
            Status cancel = handler.CancelChangesAsync().Result;

            Assert.False(edit.IsSuccessful);
            Assert.True(cancel.IsSuccessful);
            // The node details are distinct mock instances, so comparing them shows both sides'
            // results arrive in left, right order.
            Assert.Equal(new[] { left.Object.NodeDetails, right.Object.NodeDetails }, saved.ConvertAll(result => result.NodeDetails));
            // Each side's edit is called exactly once, even though the right one fails.
            left.As<IEditableNodeModelHandler>().Verify(h => h.EnterEditModeAsync(), Times.Once());
            right.As<IEditableNodeModelHandler>().Verify(h => h.EnterEditModeAsync(), Times.Once());
            left.As<IEditableNodeModelHandler>().Verify(h => h.CancelChangesAsync(), Times.Once());
            right.As<IEditableNodeModelHandler>().Verify(h => h.CancelChangesAsync(), Times.Once());
        }
    }
}
