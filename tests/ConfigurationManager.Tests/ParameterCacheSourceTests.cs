/*
 * ReadCached builds a ParameterCacheSource whose storage returns a variable holding the given
 * double. Its single attribute resolver reports the type Double and one allowed range of 0 to 100.
 * The Pv variable is read through BeginGetValueWithoutPendingQuality, with up to 20 seconds
 * allowed for the callback, and the result is unwrapped as AsyncResult<Value>. The fact reads 150
 * and 50 and expects the value unchanged, with only the value outside the range marked
 * ValueOutOfRange.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using DeviceHost;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common;
using Velledex.CCS.Configuration.Common.Interfaces.CircularDependencyChecker;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using Xunit;

namespace ConfigurationManager.Tests
{
    /// <summary>
    /// 137's ParameterCacheSource reading a cached variable online; the storage, the attribute
    /// resolvers and the other collaborators are doubles.
    /// </summary>
    public class ParameterCacheSourceTests
    {
        private static readonly Status Good = new Status(null, StatusType.Success, true);
        private static readonly IdedValueItemReferenceIdentifier Pv = new IdedValueItemReferenceIdentifier(0x4014, ItemTypeEnum.Variable);

        /// <summary>Reads the cached value through a cache whose variable holds the given double, allowed from 0 to 100.</summary>
        private static Value ReadCached(double cached)
        {
            var logger = new RecordingLogger();
            var variable = Stub.Of<IVariable>(c => c.MethodName == "GetValue" ? (object)cached : null);
            var resolver = Stub.Of<IAttributeResolver>(c => c.MethodName == "GetAttributes"
                ? new List<AttributeResult>
                {
                    new AttributeResult(Good, VariableTypeEnum.Double, AttributeNameEnum.VariableType),
                    new AttributeResult(Good, new List<MinMaxPair> { new MinMaxPair(0.0, 100.0) }, AttributeNameEnum.MinMaxValues),
                }
                : null);
            var source = new ParameterCacheSource(
                Stub.Of<IDataSource>(c => null),
                Stub.Of<IDataNotification>(c => null),
                Stub.Of<IEddService>(c => null),
                new DeviceOnlineView(new SystemId("hart-1")),
                Stub.Of<IDefaultValueResolver>(c => null),
                Stub.Of<IWorkspaceStorage>(c => c.MethodName == "Get" ? variable : null),
                Stub.Of<IAttributeResolverLocator>(c => c.MethodName == "GetAttributeResolvers" ? new[] { new AttributeResolverContainer(resolver, (EddAttributesSpecifier)c.Args[0]) } : null),
                logger,
                Stub.Of<IConfigurationSettings>(c => null),
                new CallContextManager(logger),
                Stub.Of<ICircularDependencyChecker>(c => null),
                (IActionHandler)new NoActions().GetTransparentProxy());
            var context = new CallHandleContext(1, new DefaultCallContext(new UserContext("operator"), "test"));

            var done = new TaskCompletionSource<IAsyncResult>();
            // The callback hands the completed IAsyncResult to the task; TrySetResult ignores any
            // second completion.
            source.BeginGetValueWithoutPendingQuality(Pv, context, ar => done.TrySetResult(ar), null);
            Assert.True(done.Task.Wait(20000), "the read did not complete");
            // The cast fails the test if the read completes with a result of another type;
            // EndInvoke returns the Value the read completed with.
            return ((AsyncResult<Value>)done.Task.Result).EndInvoke();
        }

        /// <summary>An action handler with no actions: a read's value passes through unchanged.</summary>
        private sealed class NoActions : RealProxy
        {
            public NoActions() : base(typeof(IActionHandler))
            {
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                // Every proxied call answers a boxed false as its return value and hands back the
                // call's own arguments as its out and ref values, so those come back as they went
                // in.
                return new ReturnMessage(false, call.Args, call.ArgCount, call.LogicalCallContext, call);
            }
        }

        [Fact]
        public void A_cached_value_outside_its_range_is_marked_out_of_range_and_none_is_marked_pending()
        {
            var outside = ReadCached(150.0);
            var inside = ReadCached(50.0);

            // 150 comes back as stored: the range check changes only the quality, not the value.
            Assert.Equal(150.0, outside.Data);
            // 150 is above the single pair's maximum of 100, so the secondary quality is
            // ValueOutOfRange; 50 lies within 0 to 100 and stays Good.
            Assert.Equal(QualityEnum.ValueOutOfRange, outside.Quality.SecondaryQuality);
            Assert.Equal(QualityEnum.Good, inside.Quality.SecondaryQuality);
        }
    }
}
