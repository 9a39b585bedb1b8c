/*
 * Builds a device host for engine tests and starts an EddService on it. HostDevice loads its
 * settings from the XML file beside the test assembly, points logging at a fresh temporary folder,
 * and builds the host services from those settings. Create wires the engine from its resolvers and
 * starts it on a description, so Service stays null until Create runs. Dispose then disposes the
 * engine, stops logging and deletes the folder. WorkspaceDouble supplies a workspace and director
 * made with Stub, a RealProxy that sends every interface call through one function, answering
 * value reads from a concurrent dictionary and recording each id asked.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using DeviceHost;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Common.Logging.Simple;
using Velledex.CCS.Configuration.Bootstrapper.DefaultValueRules;
using Velledex.CCS.Configuration.Bootstrapper.Factories;
using Velledex.CCS.Configuration.Common;
using Velledex.CCS.Configuration.EddWrapperSupport;
using Velledex.CCS.Configuration.EddWrapperSupport.Attributes;
using Velledex.CCS.Configuration.EddWrapperSupport.Blocks;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Attributes;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.CommRequest;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Features;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Wrapper;
using Velledex.CCS.Configuration.EddWrapperSupport.CommRequest;
using Velledex.CCS.Configuration.EddWrapperSupport.Features;
using Velledex.CCS.Configuration.EddWrapperSupport.Items;
using Velledex.CCS.Configuration.EddWrapperSupport.Parameter;
using Velledex.CCS.Configuration.EddWrapperSupport.WrapperBlockReference;
using Velledex.CCS.Configuration.EddWrapperSupport.WrapperReference;
using Velledex.CCS.Configuration.EddWrapperSupport.WrapperResolvers;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Configuration.Interfaces.WorkspaceIdentifier;
using Velledex.CCS.Fdi.Core;

namespace HostRigs
{
    /// <summary>
    /// A device of DeviceHost's settings (DeviceHost.settings.xml, shipped beside the tests) over DeviceHost's host
    /// services (logger, configuration settings, device information, package service with the description path and the
    /// engine's configuration), and 117's EddService for it as 114's ConfigurationFactory builds and starts it, with 114's
    /// command transaction factory and the online view's default-value rule. The workspace director, action handler, data
    /// source and builtins the engine starts with are the caller's.
    /// </summary>
    internal sealed class HostDevice : IDisposable
    {
        /// <summary>
        /// Each instance gets its own folder, since the GUID in "N" form gives 32 hex digits with
        /// no hyphens, so two hosts never write logs into the same place; Dispose deletes the
        /// folder again.
        /// </summary>
        private readonly string _logFolder = Path.Combine(Path.GetTempPath(), "HostDevice-" + Guid.NewGuid().ToString("N"));

        public HostDevice(string device)
        {
            // The settings file is found through the AppDomain base directory, so the process's
            // current working directory does not matter.
            Settings = DeviceHostSettings.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DeviceHost.settings.xml"));
            // The folder is set on Settings before the device information and package services
            // receive Settings, so those services see this instance's folder and not the one in
            // the file.
            Settings.LogFolder = _logFolder;
            Logger = DeviceStack.CreateLogger(_logFolder);
            ConfigurationSettings = new ConfigurationSettings(Settings.ConfigurationValues);
            DeviceInformation = new DeviceInformationService(Settings);
            Packages = new PackageService(Settings);
            // Protocol and Description are expression-bodied, so each read of them asks the
            // services for this SystemId again and nothing is cached.
            Device = new SystemId(device);
            // The call context manager shares the host's logger; the same instance is handed to
            // the engine in Create and can be given to a WorkspaceDouble.
            CallContexts = new CallContextManager(Logger);
        }

        public DeviceHostSettings Settings { get; }
        public SimpleLogger Logger { get; }
        public ConfigurationSettings ConfigurationSettings { get; }
        public DeviceInformationService DeviceInformation { get; }
        public PackageService Packages { get; }
        public SystemId Device { get; }
        public CallContextManager CallContexts { get; }

        /// <summary>The engine, after Create.</summary>
        public Velledex.CCS.Configuration.EddWrapperSupport.EddService Service { get; private set; }

        /// <summary>The device's protocol, as the host's device information gives it.</summary>
        public IProtocol Protocol => DeviceInformation.GetProtocol(Device).Protocol;

        /// <summary>The device's description, as the host's package service gives it.</summary>
        public string Description => Packages.GetDdPath(Device).Path;

        /// <summary>A call context of a user of the host.</summary>
        public static Velledex.CCS.Common.Contexts.CallContext NewContext(string user) =>
            new Velledex.CCS.Common.Contexts.CallContext(new UserContext(user), "en", 0, new List<string> { user });

        /// <summary>
        /// Builds the engine as ConfigurationFactory does (requestDefinitions: the caller's, else 117's) and starts it on
        /// the description (the device's, unless given) as CreateConfiguration does.
        /// </summary>
        public Velledex.CCS.Configuration.EddWrapperSupport.EddService Create(IWorkspaceDirector director, IActionHandler actionHandler, IOnlineDataSource dataSource,
            IBuiltinFactory builtins, CommProtocolEnum protocol, string description = null, IRequestDefinitionEnumerableResolver requestDefinitions = null)
        {
            // One item type resolver and one attribute name resolver are built and passed both to
            // ItemSpecResolver and to the engine, so all of them work on the same instances.
            var itemTypeResolver = new EddWrapperItemTypeResolver();
            var attributeNameResolver = new AttributeNameResolver(Logger);
            // The default is chosen here, before anything is built, because the same request
            // definition resolver must reach both the engine and CommandDataItemResolver.
            requestDefinitions = requestDefinitions ?? new RequestDefinitionEnumerableResolver();
            // Service is assigned before Service.Create runs, so if starting throws, Dispose still
            // finds the engine and disposes it. ParameterObjectValueConverter reads Protocol at
            // this moment, which queries the device information service.
            Service = new Velledex.CCS.Configuration.EddWrapperSupport.EddService(
                new ItemSpecResolver(itemTypeResolver, attributeNameResolver),
                itemTypeResolver,
                attributeNameResolver,
                new WrapperInfoResolver(),
                new AttributeValueResolverLocator(new List<IAttributeValueResolver>
                {
                    new AxisScalingValueResolver(), new ChartTypeValueResolver(), new ClassValueResolver(), new HandlingValueResolver(),
                    new HeightAndWidthValueResolver(), new LineTypeValueResolver(), new MenuStyleValueResolver(),
                    new NonEnumerableAttributeValueResolver(), new OrientationValueResolver(), new TimeScaleAttributeValueResolver(),
                    new VariableTypeValueResolver(), new WaveFormTypeValueResolver(),
                }),
                Logger,
                new WrapperFactory(),
                new FeatureTypeResolver(),
                requestDefinitions,
                new CommandDataItemResolver(new ParameterTypeResolver(), requestDefinitions),
                new CommandTransactionFactory(),
                new EddServiceWrapperReferenceFactory(),
                new FeatureValueResolverLocator(new List<IFeatureValueResolver>
                {
                    new BitEnumOutputFeatureValueResolver(), new BitStatusClassFeatureValueResolver(),
                    new FunctionalClassFeatureValueResolver(), new SimpleFeatureValueResolver(),
                }),
                new DeviceOnlineDefaultValueRule(),
                new EddServiceWrapperBlockReferenceFactory(),
                new EddServiceWrapperBlockReferenceListFactory(),
                new BlockHandleResolver(),
                new ParameterObjectValueConverter(Protocol, Logger),
                new DdHeaderResolver(),
                CallContexts);
            // A null description falls back to the package service's description path, but an
            // empty string is not null and is passed on unchanged. The engine configuration is
            // fetched from the package service on every call.
            Service.Create(description ?? Description, Packages.GetEngineConfigurationInformation(), director, actionHandler, dataSource, Logger, builtins, protocol);
            return Service;
        }

        public void Dispose()
        {
            // The null-conditional lets a host that never ran Create be disposed.
            Service?.Dispose();
            // Logging is switched off before its folder is removed.
            Logger.AllowLogging(false);
            try
            {
                // The delete is recursive. An IOException, including DirectoryNotFoundException
                // when the folder is already gone, is swallowed so Dispose does not throw; other
                // exceptions still propagate.
                Directory.Delete(_logFolder, true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>
    /// The configuration's side that the engine and the rules ask of a device: its device workspace (a handle) and a
    /// workspace director answering with the values the workspace holds (Values, by item id; each id asked is noted in
    /// Asked; an id it holds no value for comes back with the quality given).
    /// </summary>
    internal sealed class WorkspaceDouble
    {
        /// <summary>
        /// Item ids map to raw values. Any id not present here is answered with a null value
        /// carrying the missing quality given to the constructor.
        /// </summary>
        public readonly ConcurrentDictionary<uint, object> Values = new ConcurrentDictionary<uint, object>();
        /// <summary>
        /// A bag is unordered and keeps duplicates, so an id read twice appears in it twice.
        /// </summary>
        public readonly ConcurrentBag<uint> Asked = new ConcurrentBag<uint>();
        /// <summary>
        /// The workspace answers only the WorkspaceHandle getter, with handle 1 of the device
        /// workspace. Every other call returns null, which Stub turns into the default for
        /// value-type returns.
        /// </summary>
        public readonly IWorkspace Workspace = Stub.Of<IWorkspace>(c => c.MethodName == "get_WorkspaceHandle" ? new WorkspaceHandle(1, WorkspaceId.Device) : null);
        public readonly IWorkspaceDirector Director;

        public WorkspaceDouble(ICallContextManager callContexts, SystemId device, QualityEnum missing)
        {
            // One view is created per double, and every get_View call returns that same instance.
            var view = new DeviceOnlineView(device);
            Director = Stub.Of<IWorkspaceDirector>(c =>
            {
                // Calls are told apart by method name alone; property getters arrive under their
                // accessor names, such as get_View.
                switch (c.MethodName)
                {
                    case "get_CallContextManager": return callContexts;
                    case "get_View": return view;
                    // The handle always has index 1 but takes its workspace id from the call's
                    // first argument.
                    case "GetWorkspaceHandle": return new WorkspaceHandle(1, (WorkspaceId)c.Args[0]);
                    case "BeginGetUnscaledValue":
                        // Only an attribute access identifier yields an item id, taken from the
                        // last element of its key. Any other identifier is read as id 0, so a
                        // value stored under 0 answers all of them.
                        var id = ((GetValueSpecifier)c.Args[0]).DdItemReferenceIdentifier is IDdAttributeAccessIdentifier a ? a.AttributeAccessKey.KeyElements.Last().ItemId : 0;
                        Asked.Add(id);
                        // Begin completes at once. A stored value comes back with a default
                        // DataQuality, and a missing one as null with the configured quality. Both
                        // timestamps are the current UTC time.
                        return new Done(Values.TryGetValue(id, out var v)
                            ? new Value(v, new Timestamp(DateTime.UtcNow, DateTime.UtcNow), new DataQuality())
                            : new Value(null, new Timestamp(DateTime.UtcNow, DateTime.UtcNow), new DataQuality(missing)));
                    // End gets back the Value that Begin stored as the Done's AsyncState. Begin's
                    // callback argument is never invoked.
                    case "EndGetUnscaledValue": return ((Done)c.Args[0]).AsyncState;
                    // Any call not listed gets null; a value-type result becomes that type's
                    // default in Stub.Invoke.
                    default: return null;
                }
            });
        }

        /// <summary>
        /// An IAsyncResult that is already complete. Each read of AsyncWaitHandle creates a new
        /// event that is already signalled, so waiting on it returns at once.
        /// </summary>
        private sealed class Done : IAsyncResult
        {
            public Done(object state) { AsyncState = state; }
            public object AsyncState { get; }
            public WaitHandle AsyncWaitHandle => new ManualResetEvent(true);
            public bool CompletedSynchronously => true;
            public bool IsCompleted => true;
        }
    }

    /// <summary>
    /// An interface double answering every call through one function; over a real object, the calls
    /// the function answers with Pass go to that object.
    /// </summary>
    internal class Stub : RealProxy
    {
        /// <summary>
        /// A sentinel compared by reference, so no value the answer function builds can be mistaken
        /// for it.
        /// </summary>
        public static readonly object Pass = new object();
        private readonly Func<IMethodCallMessage, object> _answer;
        private readonly object _real;
        /// <summary>
        /// real is null for a stub made with Of, and the real object for one made with Over.
        /// </summary>
        private Stub(Type t, object real, Func<IMethodCallMessage, object> answer) : base(t) { _real = real; _answer = answer; }

        /// <summary>
        /// A stub made here has no object behind it, so an answer of Pass invokes the method on
        /// null. The resulting exception is returned to the caller like any other.
        /// </summary>
        public static T Of<T>(Func<IMethodCallMessage, object> answer) => (T)new Stub(typeof(T), null, answer).GetTransparentProxy();

        public static T Over<T>(T real, Func<IMethodCallMessage, object> answer) => (T)new Stub(typeof(T), real, answer).GetTransparentProxy();

        public override IMessage Invoke(IMessage msg)
        {
            // Each call on the transparent proxy arrives here as a method call message.
            var call = (IMethodCallMessage)msg;
            var method = (System.Reflection.MethodInfo)call.MethodBase;
            var args = call.Args;
            object ret;
            try
            {
                // The answer function sees every call first; only a result of Pass forwards the
                // call to the real object with the same arguments.
                ret = _answer(call);
                if (ret == Pass)
                    ret = method.Invoke(_real, args);
            }
            catch (System.Reflection.TargetInvocationException e)
            {
                // Reflection wraps exceptions from the real object, so the inner exception is
                // unwrapped; the proxy's caller then sees what the real method threw.
                return new ReturnMessage(e.InnerException, call);
            }
            catch (Exception e)
            {
                // Exceptions thrown by the answer function itself are delivered to the caller the
                // same way.
                return new ReturnMessage(e, call);
            }
            // A null answer for a non-void value-type method becomes that type's default, for
            // example false for bool or 0 for int.
            if (ret == null && method.ReturnType.IsValueType && method.ReturnType != typeof(void)) ret = Activator.CreateInstance(method.ReturnType);
            // The argument array is returned as the out arguments, so ref and out parameters come
            // back with the values in args.
            return new ReturnMessage(ret, args, args.Length, call.LogicalCallContext, call);
        }
    }
}
