/*
 * Builds the parameter view-model factories that turn each device variable type into a view model,
 * in two variants: one for ordinary hosts and one for critical-parameter hosts. Each path creates
 * an attribute view-model registry, asks once whether the device type wants vertical parameters,
 * registers one item factory per variable type in a fresh item registry, and wraps that registry
 * in a ParameterViewModelFactory. Both variants register the same twenty variable types and differ
 * only in the manual-write flag (false for ordinary hosts, true for critical ones) and in how a
 * null host is reported. A failure while building is logged and reaches the caller as a null
 * factory. The logger, device-type provider and event aggregator captured by the constructor are
 * shared by every factory built.
 */
using System;
using Velledex.DeviceScreens.Interfaces;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common;
using Velledex.DeviceUI.UidRenderer.Implementations.Factories.Parameters;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.DeviceUI.UidRenderer.LayoutManager.Factory;
using Velledex.DeviceUI.UidRenderer.Implementations.LayoutRuleProviders;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using System.Diagnostics;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.CCS.Common.Data;
using Velledex.Utilities.Common.Interfaces;
using ParameterViewModelFactory = Velledex.DeviceUI.UidRenderer.Common.ParameterViewModelFactory;


namespace Velledex.DeviceUI.UidRenderer.Bootstrapping
{
    /// <summary>
    /// Serves both host kinds through two overloads of GetParameterViewModelFactory, both virtual
    /// so a subclass can replace either one. The shared state lives in protected fields, so a
    /// subclass can also reuse the bootstrapping helpers and the collaborators set up by the
    /// constructor.
    /// </summary>
    public class CommonRendererBootstrapper : IParameterContentBootstrapper
    {


        #region Protected Fields

        /// <summary>
        /// Readonly and null-checked in the constructor, so it is set for the whole lifetime of the
        /// object. Both overloads ask it once per call whether parameters should be laid out
        /// vertically, and pass that single answer to every item factory.
        /// </summary>
        protected readonly IDeviceTypeInfoProvider DeviceTypeInfoProvider;
        /// <summary>
        /// Not readonly, so a subclass may reassign it after construction. The log calls in the
        /// catch blocks use the null-conditional operator for that reason; the factory constructors
        /// receive whatever value the field holds at the time of the call.
        /// </summary>
        protected ILogger Logger;
        /// <summary>
        /// Created by the constructor from the same logger rather than injected, so every instance
        /// of this class gets its own layout manager factory.
        /// </summary>
        protected ILayoutManagerFactory LayoutManagerFactory;
        /// <summary>
        /// Created by the constructor with no arguments and kept for subclasses; nothing shown here
        /// passes it to a factory.
        /// </summary>
        protected ILayoutRuleFactoryProvider LayoutRuleFactoryProvider;
        /// <summary>
        /// Forwarded unchanged to every item view-model factory, so all view models built from one
        /// bootstrapper share this single aggregator instance.
        /// </summary>
        protected IEventAggregator EventAggregator;

        #endregion Protected Fields

        #region Public Constructors

        /// <summary>
        /// Only logger and deviceTypeInfoProvider are checked; eventAggregator is stored as given,
        /// so a null aggregator reaches each item factory built later.
        /// </summary>
        public CommonRendererBootstrapper(ILogger logger, IDeviceTypeInfoProvider deviceTypeInfoProvider, IEventAggregator eventAggregator)
        {
            // Checked before any field is set, so a failed construction leaves no partially
            // initialised object behind.
            if (logger == null)
                throw new ArgumentNullException("Logger");


            if (deviceTypeInfoProvider == null)
                throw new ArgumentNullException("deviceTypeInfoProvider");

            // Assigned first because the layout manager factory created two lines below is built
            // from the same logger.
            Logger = logger;
            DeviceTypeInfoProvider = deviceTypeInfoProvider;
            // Uses the constructor argument rather than the field; both refer to the same object
            // at this point.
            LayoutManagerFactory = new LayoutManagerFactory(logger);
            LayoutRuleFactoryProvider = new LayoutRuleFactoryProvider();
            EventAggregator = eventAggregator;


        }
        #endregion Public Constructors

        #region Public Methods


        /// <summary>
        /// Overload for ordinary hosts. The whole build, including the null check on hostServices
        /// inside the helper, runs inside the try, so a null host does not throw to the caller: the
        /// ArgumentException is caught and logged, and the method returns null. Manual write is
        /// disabled for every item factory on this path.
        /// </summary>
        public virtual IParameterViewModelFactory GetParameterViewModelFactory(IHostServices hostServices)
        {
            // Starts as null and is assigned only after the registry has been built, so any
            // exception leaves the method returning null.
            IParameterViewModelFactory parameterViewModelFactory = null;

            try
            {
                // Delegates all registration to the protected helper, so a subclass that overrides
                // this overload can call the same helper and then add or replace registrations
                // before wrapping the registry.
                ParameterItemViewModelFactoryRegistry itemViewModelFactoryRegistry = BootstrapParameterItemViewModelFactoryRegistry(hostServices);

                // Only the item registry and the logger go into the top-level factory; the
                // attribute registry reaches it indirectly through each item factory.
                parameterViewModelFactory = new ParameterViewModelFactory(Logger, itemViewModelFactoryRegistry);
            }
            catch (Exception e)
            {
                // The exception is formatted with its full ToString text, including the stack
                // trace, and tagged with the runtime type name, so a subclass shows up under its
                // own name in the log.
                Logger?.Log(new UidRendererLogEntry(
                    string.Format("[{0}] An exception occurred while creating IParameterViewModelFactory. \nException: {1}.",
                                  this.GetType().Name,
                                  e),
                    TraceEventType.Error));
            }

            // Callers must be ready for null here, because failures are reported only through the
            // log.
            return parameterViewModelFactory;
        }

        #region ICriticalParameterCollectionContentBootstrapper Interface Implementation

        // Concrete implementations may override to show specific
        // critical parameter or device or vendor specific parameter viewmodels
        public virtual IParameterViewModelFactory GetParameterViewModelFactory(ICriticalParametersHostServices hostServices)
        {
            // Unlike the other overload, this check sits outside the try, so a null host surfaces
            // to the caller as an ArgumentException instead of being logged and turned into a null
            // return.
            if (hostServices == null)
            {
                throw new ArgumentException("hostServices");
            }

            // Stays null if any registration or the final wrap throws; the catch below logs the
            // error and the method returns this null.
            IParameterViewModelFactory parameterViewModelFactory = null;

            try
            {
                // A fresh attribute registry is made for each call, and the one instance is shared
                // by all twenty item factories registered below.
                AttributeViewModelFactoryRegistry attributeViewModelFactoryRegistry = BootstrapAttributeViewModelFactoryRegistry();


                // The short-circuit yields false when the provider is null; otherwise it is the
                // provider's answer, read once and reused for every registration.
                bool shouldShowVerticalParameters = DeviceTypeInfoProvider != null && DeviceTypeInfoProvider.ShouldShowVerticalParameters();
                // The one setting that sets this path apart from the ordinary-host helper: every
                // item factory registered here gets true, where the helper passes false. For
                // example, a Float parameter built on this path gets a factory constructed with
                // true, while the same parameter for an ordinary host gets false.
                bool shouldSupportManualWrite = true;

                // Registrations are not shared with the protected helper; this overload builds and
                // fills its own registry, so changing the list of types in one place leaves the
                // other unchanged.
                ParameterItemViewModelFactoryRegistry itemViewModelFactoryRegistry = new ParameterItemViewModelFactoryRegistry(Logger);


                // The host object is passed twice and fills two separate constructor parameters of
                // the factory; all registrations below use the same argument order.
                itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                    VariableTypeEnum.Ascii, new AsciiStringParameterViewModelFactory(
                        attributeViewModelFactoryRegistry,
                        hostServices,
                        hostServices,
                        shouldShowVerticalParameters,
                        Logger,
                        EventAggregator,
                        shouldSupportManualWrite));

                itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                    VariableTypeEnum.BitEnumerated, new BitEnumeratedParameterViewModelFactory(
                    attributeViewModelFactoryRegistry,
                    hostServices,
                    hostServices,
                    shouldShowVerticalParameters,
                    Logger,
                    EventAggregator, 
                    shouldSupportManualWrite));

                itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                    VariableTypeEnum.Bit, new BitParameterViewModelFactory(
                    attributeViewModelFactoryRegistry,
                    hostServices,
                    hostServices,
                    shouldShowVerticalParameters,
                    Logger,
                    EventAggregator, 
                    shouldSupportManualWrite));

                itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                    VariableTypeEnum.BitString, new BitStringParameterViewModelFactory(
                    attributeViewModelFactoryRegistry,
                    hostServices,
                    hostServices,
                    shouldShowVerticalParameters,
                    Logger,
                    EventAggregator, 
                    shouldSupportManualWrite));

                itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                    VariableTypeEnum.Boolean, new BooleanParameterViewModelFactory(
                    attributeViewModelFactoryRegistry,
                    hostServices,
                    hostServices,
                    shouldShowVerticalParameters,
                    Logger,

                    EventAggregator, 
                    shouldSupportManualWrite));

                itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                    VariableTypeEnum.Date, new DateParameterViewModelFactory(
                    attributeViewModelFactoryRegistry,
                    hostServices,
                    hostServices,
                    shouldShowVerticalParameters,

                    Logger,

                    EventAggregator, 
                    shouldSupportManualWrite));

                itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                    VariableTypeEnum.DateTime, new DateTimeParameterViewModelFactory(
                    attributeViewModelFactoryRegistry,
                    hostServices,
                    hostServices,
                    shouldShowVerticalParameters,

                    Logger,

                    EventAggregator, 
                    shouldSupportManualWrite));

                itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                    VariableTypeEnum.Duration, new DurationParameterViewModelFactory(
                    attributeViewModelFactoryRegistry,
                    hostServices,
                    hostServices,
                    shouldShowVerticalParameters,

                    Logger,

                    EventAggregator, 
                    shouldSupportManualWrite));

                // Double, Float, Integer and UnsignedInteger each map to their own arithmetic
                // factory rather than to one shared numeric factory.
                itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                    VariableTypeEnum.Double, new DoubleArithmeticParameterViewModelFactory(
                    attributeViewModelFactoryRegistry,
                    hostServices,
                    hostServices,
                    shouldShowVerticalParameters,

                    Logger,

                    EventAggregator, 
                    shouldSupportManualWrite));

                itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                    VariableTypeEnum.Enumerated, new EnumeratedParameterViewModelFactory(
                    attributeViewModelFactoryRegistry,
                    hostServices,
                    hostServices,
                    shouldShowVerticalParameters,
                    Logger,
                    EventAggregator, 
                    shouldSupportManualWrite));

                itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                    VariableTypeEnum.Float, new FloatArithmeticParameterViewModelFactory(
                    attributeViewModelFactoryRegistry,
                    hostServices,
                    hostServices,
                    shouldShowVerticalParameters,
                    Logger,
                    EventAggregator, 
                    shouldSupportManualWrite));

                itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                    VariableTypeEnum.Index, new IndexParameterViewModelFactory(
                    attributeViewModelFactoryRegistry,
                    hostServices,
                    hostServices,
                    shouldShowVerticalParameters,

                    Logger,

                    EventAggregator, 
                    shouldSupportManualWrite));

                itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                    VariableTypeEnum.Integer, new IntegerArithmeticParameterViewModelFactory(
                    attributeViewModelFactoryRegistry,
                    hostServices,
                    hostServices,
                    shouldShowVerticalParameters,

                    Logger,

                    EventAggregator, 
                    shouldSupportManualWrite));

                itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                    VariableTypeEnum.Octet, new OctetParameterViewModelFactory(
                    attributeViewModelFactoryRegistry,
                    hostServices,
                    hostServices,
                    shouldShowVerticalParameters,

                    Logger,

                    EventAggregator, 
                    shouldSupportManualWrite));

                // PackedAscii and Password each get their own string factory, separate from the
                // Ascii one registered first.
                itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                    VariableTypeEnum.PackedAscii, new PackedAsciiStringParameterViewModelFactory(
                    attributeViewModelFactoryRegistry,
                    hostServices,
                    hostServices,
                    shouldShowVerticalParameters,

                    Logger,

                    EventAggregator, 
                    shouldSupportManualWrite));

                itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                    VariableTypeEnum.Password, new PasswordStringParameterViewModelFactory(
                    attributeViewModelFactoryRegistry,
                    hostServices,
                    hostServices,
                    shouldShowVerticalParameters,

                    Logger,

                    EventAggregator, 
                    shouldSupportManualWrite));

                itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                    VariableTypeEnum.Time, new TimeParameterViewModelFactory(
                    attributeViewModelFactoryRegistry,
                    hostServices,
                    hostServices,
                    shouldShowVerticalParameters,

                    Logger,

                    EventAggregator, 
                    shouldSupportManualWrite));

                itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                    VariableTypeEnum.TimeValue, new TimeValueParameterViewModelFactory(
                    attributeViewModelFactoryRegistry,
                    hostServices,
                    hostServices,
                    shouldShowVerticalParameters,

                    Logger,

                    EventAggregator, 
                    shouldSupportManualWrite));

                itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                    VariableTypeEnum.UnsignedInteger, new UintArithmeticParameterViewModelFactory(
                    attributeViewModelFactoryRegistry,
                    hostServices,
                    hostServices,
                    shouldShowVerticalParameters,

                    Logger,
                    EventAggregator, 
                    shouldSupportManualWrite));

                // Visible is the last of the twenty variable types; a type not registered here has
                // no item factory in this registry.
                itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                    VariableTypeEnum.Visible, new VisibleParameterViewModelFactory(
                        attributeViewModelFactoryRegistry,
                        hostServices,
                        hostServices,
                        shouldShowVerticalParameters,

                        Logger,

                        EventAggregator, 
                        shouldSupportManualWrite));

                // Wrapping happens only after all twenty registrations succeed, so an exception in
                // any one of them means no factory is returned.
                parameterViewModelFactory = new ParameterViewModelFactory(
                        Logger,
                        itemViewModelFactoryRegistry);
            }
            catch (Exception e)
            {
                // The message matches the other overload word for word, so the log alone does not
                // show which host kind failed; only the exception's stack trace does.
                Logger?.Log(new UidRendererLogEntry(
                    string.Format("[{0}] An exception occurred while creating IParameterViewModelFactory. \nException: {1}.",
                                  this.GetType().Name,
                                  e),
                    TraceEventType.Error));
            }

            // Null after a logged failure; a null host never reaches this line because it throws
            // earlier.
            return parameterViewModelFactory;
        }

        #endregion //ICriticalParameterCollectionContentBootstrapper Interface Implementation

        #region Protected Methods

        /// <summary>
        /// Builds the common ViewModelFactory registeries and boot-straps a ParameterItemViewModelFactoryRegistry.
        /// </summary>
        /// <param name="hostServices">The service host which can be used to handle actions.</param>
        /// <returns>Returns a bootstrapped instance of ParameterItemViewModelFactoryRegistry.</returns>
        protected ParameterItemViewModelFactoryRegistry BootstrapParameterItemViewModelFactoryRegistry(IHostServices hostServices)
        {
            // Thrown as ArgumentException with the parameter name as its message. The only caller
            // shown runs this inside a try, where the exception is caught and logged.
            if (hostServices == null)
            {
                throw new ArgumentException("hostServices");
            }


            // A new attribute registry for each call, shared by every item factory registered in
            // this call only.
            AttributeViewModelFactoryRegistry attributeViewModelFactoryRegistry = BootstrapAttributeViewModelFactoryRegistry();

            // The same short-circuit as in the critical overload: false if the provider is null,
            // otherwise the provider's answer, read once.
            bool shouldShowVerticalParameters = DeviceTypeInfoProvider != null && DeviceTypeInfoProvider.ShouldShowVerticalParameters();
            // False on this path, so every item factory built for an ordinary host is constructed
            // with manual write off; the critical-parameter overload passes true instead.
            bool shouldSupportManualWrite = false;

            // A new registry for each call, owned by the caller; because it is returned before
            // wrapping, a subclass may register more factories on it after this helper returns.
            ParameterItemViewModelFactoryRegistry itemViewModelFactoryRegistry = new ParameterItemViewModelFactoryRegistry(Logger);

            // Each registration passes the same seven arguments in the same order; only the
            // variable type and the factory class change from one registration to the next.
            itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                VariableTypeEnum.Ascii, new AsciiStringParameterViewModelFactory(
                    attributeViewModelFactoryRegistry,
                    hostServices,
                    hostServices,
                    shouldShowVerticalParameters,
                    Logger,

                    EventAggregator, 
                    shouldSupportManualWrite));

            itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                VariableTypeEnum.BitEnumerated, new BitEnumeratedParameterViewModelFactory(
                        attributeViewModelFactoryRegistry,
                        hostServices,
                        hostServices,
                        shouldShowVerticalParameters,
                        Logger,
                        EventAggregator, 
                        shouldSupportManualWrite));

            itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                VariableTypeEnum.Bit, new BitParameterViewModelFactory(
                        attributeViewModelFactoryRegistry,
                        hostServices,
                        hostServices,
                        shouldShowVerticalParameters,
                        Logger,
                        EventAggregator, 
                        shouldSupportManualWrite));

            itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                VariableTypeEnum.BitString, new BitStringParameterViewModelFactory(
                        attributeViewModelFactoryRegistry,
                        hostServices,
                        hostServices,
                        shouldShowVerticalParameters,
                        Logger,
                        EventAggregator, 
                        shouldSupportManualWrite));

            itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                VariableTypeEnum.Boolean, new BooleanParameterViewModelFactory(
                        attributeViewModelFactoryRegistry,
                        hostServices,
                        hostServices,
                        shouldShowVerticalParameters,
                        Logger,

                        EventAggregator, 
                        shouldSupportManualWrite));

            itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                VariableTypeEnum.Date, new DateParameterViewModelFactory(
                        attributeViewModelFactoryRegistry,
                        hostServices,
                        hostServices,
                        shouldShowVerticalParameters,

                        Logger,

                        EventAggregator, 
                        shouldSupportManualWrite));

            itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                VariableTypeEnum.DateTime, new DateTimeParameterViewModelFactory(
                        attributeViewModelFactoryRegistry,
                        hostServices,
                        hostServices,
                        shouldShowVerticalParameters,

                        Logger,

                        EventAggregator, 
                        shouldSupportManualWrite));

            itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                VariableTypeEnum.Duration, new DurationParameterViewModelFactory(
                        attributeViewModelFactoryRegistry,
                        hostServices,
                        hostServices,
                        shouldShowVerticalParameters,

                        Logger,

                        EventAggregator, 
                        shouldSupportManualWrite));

            itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                VariableTypeEnum.Double, new DoubleArithmeticParameterViewModelFactory(
                        attributeViewModelFactoryRegistry,
                        hostServices,
                        hostServices,
                        shouldShowVerticalParameters,

                        Logger,
                        EventAggregator, 
                        shouldSupportManualWrite));

            itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                VariableTypeEnum.Enumerated, new EnumeratedParameterViewModelFactory(
                        attributeViewModelFactoryRegistry,
                        hostServices,
                        hostServices,
                        shouldShowVerticalParameters,
                        Logger,
                        EventAggregator, 
                        shouldSupportManualWrite));

            itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                VariableTypeEnum.Float, new FloatArithmeticParameterViewModelFactory(
                        attributeViewModelFactoryRegistry,
                        hostServices,
                        hostServices,
                        shouldShowVerticalParameters,
                        Logger,
                        EventAggregator, 
                        shouldSupportManualWrite));

            itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                VariableTypeEnum.Index, new IndexParameterViewModelFactory(
                        attributeViewModelFactoryRegistry,
                        hostServices,
                        hostServices,
                        shouldShowVerticalParameters,
                        Logger,
                        EventAggregator, 
                        shouldSupportManualWrite));

            itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                VariableTypeEnum.Integer, new IntegerArithmeticParameterViewModelFactory(
                        attributeViewModelFactoryRegistry,
                        hostServices,
                        hostServices,
                        shouldShowVerticalParameters,

                        Logger,

                        EventAggregator, 
                        shouldSupportManualWrite));

            itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                VariableTypeEnum.Octet, new OctetParameterViewModelFactory(
                        attributeViewModelFactoryRegistry,
                        hostServices,
                        hostServices,
                        shouldShowVerticalParameters,

                        Logger,

                        EventAggregator, 
                        shouldSupportManualWrite));

            // Split across lines differently from the others, but passes the same arguments in the
            // same order.
            itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                VariableTypeEnum.PackedAscii,
                new PackedAsciiStringParameterViewModelFactory(
                    attributeViewModelFactoryRegistry,
                    hostServices,
                    hostServices,
                    shouldShowVerticalParameters,

                    Logger,

                    EventAggregator, 
                    shouldSupportManualWrite));

            itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                VariableTypeEnum.Password,
                new PasswordStringParameterViewModelFactory(
                        attributeViewModelFactoryRegistry,
                        hostServices,
                        hostServices,
                        shouldShowVerticalParameters,

                        Logger,

                        EventAggregator, 
                        shouldSupportManualWrite));

            itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                VariableTypeEnum.Time, new TimeParameterViewModelFactory(
                        attributeViewModelFactoryRegistry,
                        hostServices,
                        hostServices,
                        shouldShowVerticalParameters,

                        Logger,

                        EventAggregator, 
                        shouldSupportManualWrite));

            itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                VariableTypeEnum.TimeValue, new TimeValueParameterViewModelFactory(
                        attributeViewModelFactoryRegistry,
                        hostServices,
                        hostServices,
                        shouldShowVerticalParameters,

                        Logger,

                        EventAggregator, 
                        shouldSupportManualWrite));

            itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                VariableTypeEnum.UnsignedInteger, new UintArithmeticParameterViewModelFactory(
                        attributeViewModelFactoryRegistry,
                        hostServices,
                        hostServices,
                        shouldShowVerticalParameters,

                        Logger,
                        EventAggregator, 
                        shouldSupportManualWrite));

            itemViewModelFactoryRegistry.RegisterItemViewModelFactory(
                VariableTypeEnum.Visible, new VisibleParameterViewModelFactory(
                        attributeViewModelFactoryRegistry,
                        hostServices,
                        hostServices,
                        shouldShowVerticalParameters,

                        Logger,

                        EventAggregator, 
                        shouldSupportManualWrite));




            // Returned unwrapped; the public overload is what wraps it in a
            // ParameterViewModelFactory.
            return itemViewModelFactoryRegistry;
        }
        #endregion //Protected Methods

        /// <summary>
        /// Public although it sits among the public methods, so outside code can get an attribute
        /// registry without building any item factories.
        /// </summary>
        public AttributeViewModelFactoryRegistry BootstrapAttributeViewModelFactoryRegistry()
        {
            // Built with only the logger and returned without further setup, so each call gives a
            // separate instance and no state is carried over from earlier calls.
            AttributeViewModelFactoryRegistry attributeViewModelFactoryRegistry = new AttributeViewModelFactoryRegistry(Logger);


            return attributeViewModelFactoryRegistry;
        }

        #endregion //Public Methods
    }
}
