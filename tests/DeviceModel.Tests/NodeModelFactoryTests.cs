/*
 * Checks the NodeModelFactory cache: creator delegates registered per data source make the views
 * and access controls, and a repeated request gets back the same object without calling its
 * creator again. Context builds a mocked model context whose UserContext is a new mock on each
 * call, so two calls give contexts the factory treats as different. A source with no registered
 * creator gives null and a log entry in the NodeModelFactory category. A historic view is created
 * once, in EditModeState.None, and shared with a plain view request for the Historic source.
 */
using System.Collections.Generic;
using System.Linq;
using Moq;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.DeviceModel.Core.DeviceModelServices;
using Velledex.Utilities.Common;
using Xunit;

namespace DeviceModel.Tests
{
    /// <summary>
    /// The registry of the client's models per data source, as the bootstrapper fills it and the
    /// screens' node handlers ask it.
    /// </summary>
    public class NodeModelFactoryTests
    {
        private readonly ListLogger logger = new ListLogger();

        private static IModelContext Context(string user)
        {
            var context = new Mock<IModelContext>();
            context.SetupGet(c => c.UserContext).Returns(Mock.Of<IUserContext>());
            return context.Object;
        }

        [Fact]
        public void ViewsAndAccessControls_AreCreatedOncePerDeviceUserSourceAndEditMode()
        {
            var factory = new NodeModelFactory(logger);
            // Records every creator call, so its length counts the requests that missed the cache.
            var created = new List<(EditModeState, SystemId)>();
            factory.RegisterView(ViewDataSource.Online, (mode, id, context) =>
            {
                created.Add((mode, id));
                return Mock.Of<IView>();
            });
            factory.RegisterAccessControl(ViewDataSource.Online, (id, context) => Mock.Of<IAccessControl>());
            var pt301 = new SystemId("PT-301");
            var operatorContext = Context("operator");

            var view = factory.CreateDeviceViewModel(EditModeState.Editing, ViewDataSource.Online, pt301, operatorContext);
            Assert.Same(view, factory.CreateDeviceViewModel(EditModeState.Editing, ViewDataSource.Online, pt301, operatorContext));
            // The same device, source and context in another edit mode needs a new view.
            Assert.NotSame(view, factory.CreateDeviceViewModel(EditModeState.None, ViewDataSource.Online, pt301, operatorContext));
            Assert.NotSame(view, factory.CreateDeviceViewModel(EditModeState.Editing, ViewDataSource.Online, pt301, Context("engineer")));
            // Three creator calls for four requests: the repeated Editing request for the operator
            // context came from the cache.
            Assert.Equal(3, created.Count);

            var accessControl = factory.CreateDeviceAccessControlModel(ViewDataSource.Online, pt301, operatorContext);
            Assert.NotNull(accessControl);
            Assert.Same(accessControl, factory.CreateDeviceAccessControlModel(ViewDataSource.Online, pt301, operatorContext));
        }

        [Fact]
        public void UnregisteredSource_GivesNoModelAndALogEntry()
        {
            var factory = new NodeModelFactory(logger);
            factory.RegisterView(ViewDataSource.Online, (mode, id, context) => Mock.Of<IView>());

            // Only the Online view creator is registered, so Offline gives null for both the view
            // and the access control, with one log entry for each.
            Assert.Null(factory.CreateDeviceViewModel(EditModeState.None, ViewDataSource.Offline, new SystemId("PT-301"), Context("operator")));
            Assert.Null(factory.CreateDeviceAccessControlModel(ViewDataSource.Offline, new SystemId("PT-301"), Context("operator")));
            Assert.Equal(2, logger.Entries.Count(e => e.Categories.Contains("NodeModelFactory")));
        }

        [Fact]
        public void HistoricView_IsReadOnlyAndCached()
        {
            var factory = new NodeModelFactory(logger);
            var modes = new List<EditModeState>();
            var accessControls = 0;
            // Records the edit mode of each historic creation, to show historic views are always
            // built in None.
            factory.RegisterView(ViewDataSource.Historic, (mode, id, context) =>
            {
                modes.Add(mode);
                return Mock.Of<IView>();
            });
            factory.RegisterAccessControl(ViewDataSource.Historic, (id, context) =>
            {
                accessControls++;
                return Mock.Of<IAccessControl>();
            });
            var context = Context("operator");

            var historic = factory.CreateHistoricView(new SystemId("PT-301"), context);

            Assert.Same(historic, factory.CreateHistoricView(new SystemId("PT-301"), context));
            // A view request in None for the Historic source returns the cached historic view.
            // Across the three requests the view creator saw only None, and the historic
            // access-control creator ran once.
            Assert.Same(historic, factory.CreateDeviceViewModel(EditModeState.None, ViewDataSource.Historic, new SystemId("PT-301"), context));
            Assert.Equal(new List<EditModeState> { EditModeState.None }, modes);
            Assert.Equal(1, accessControls);
        }
    }
}
