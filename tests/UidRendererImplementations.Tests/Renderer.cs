using System;
using System.Threading.Tasks;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Subscription.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Bootstrapping;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Xunit;

namespace UidRendererImplementations.Tests
{
    /// <summary>
    /// The renderer's parameter side as its bootstrapper (097) joins it: 072's factory per variable
    /// type registered with 071's registry, and the factory that picks one by a parameter's
    /// variable type; the host is a test double.
    /// </summary>
    internal sealed class Renderer
    {
        public Renderer()
        {
            var bootstrapper = new CommonRendererBootstrapper(Logger, new FakeDeviceTypeInfo(), Events);
            Parameters = bootstrapper.GetParameterViewModelFactory((IHostServices)Host);
        }

        public ListLogger Logger { get; } = new ListLogger();

        public TestEventAggregator Events { get; } = new TestEventAggregator();

        public FakeHostServices Host { get; } = new FakeHostServices();

        public IParameterViewModelFactory Parameters { get; }

        /// <summary>The view model the renderer makes for the parameter, with its data read.</summary>
        public async Task<T> CreateAsync<T>(FakeParameterNode node) where T : ParameterViewModel
        {
            var parameter = Assert.IsType<T>(Parameters.CreateParameterViewModel(node));
            await parameter.InitializeDataAsync();
            return parameter;
        }

        /// <summary>The device publishes the parameter's value, as its subscription delivers it.</summary>
        public static void Publish(ParameterViewModel parameter, FakeParameterNode node, object value)
        {
            node.Attributes["Value"] = value;
            ((ValueAttributeViewModel)parameter.Value).Publish(new PublishResult(new SystemId(node.BrowseName), new Status(null, StatusType.Success, true), "Value", value, null, null));
        }

        /// <summary>The device publishes another attribute of the parameter, as its subscription delivers it.</summary>
        public static void Publish(IAttributeViewModel attribute, FakeParameterNode node, string name, object value)
        {
            node.Attributes[name] = value;
            ((IPublishing<PublishResult, SubscriptionGoneResult>)attribute).Publish(new PublishResult(new SystemId(node.BrowseName), new Status(null, StatusType.Success, true), name, value, null, null));
        }

        /// <summary>Waits (generously) until the condition holds.</summary>
        public static async Task<bool> EventuallyAsync(Func<bool> condition)
        {
            var until = DateTime.UtcNow.AddSeconds(30);
            while (!condition())
            {
                if (DateTime.UtcNow > until)
                {
                    return false;
                }

                await Task.Delay(20);
            }

            return true;
        }
    }
}
