/*
 * Wires the client's object graph by hand, without a container. It creates the factories in
 * dependency order from the supplied managers, logger, serializers and settings, and closes
 * circular dependencies by assigning properties after construction. The results are published
 * through ModelFactory, UnsolicitedUiService and FactoryCollection, all of which stay null until
 * CreateWithoutContainer runs. All the offline, online, template and historic providers receive
 * the very same factory instances rather than copies of their own.
 */
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Client.Interfaces.Specifiers;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status.Serializer;
using Velledex.CCS.Common.Data.Serialization.Interfaces;
using Velledex.CCS.InformationModel.Interfaces;
using System.Collections.Generic;

namespace Velledex.CCS.Client.Bootstrapping
{
    public class ClientBootstrapper
    {
        /// <summary>
        /// Each call builds a fresh graph and replaces the ModelFactory, UnsolicitedUiService and
        /// FactoryCollection from any earlier call.
        /// </summary>
        public void CreateWithoutContainer(IActivityManager activityManager, ISubscriptionActivityManager subscriptionActivityManager, ILogger logger, IStatusSerializer statusSerializer, IDataSerializationService dataSerializer, IUnsolicitedUiActionManager unsolicitedUiActionManager, IClientSubsystemSettings clientSubsystemSettings)
        {
            // This layout factory is shared by the uid factory, the resolver, the image factory,
            // every device, template and historic provider, and FactoryCollection.
            var baseFactory = new UidLayoutFactory(new LayoutInformationFactory(), logger);
            var uidFactory = new UidFactory(activityManager, subscriptionActivityManager, logger, baseFactory);

            // The callback factory is created before the factories it depends on. Its parameter
            // and action-information factories are built, through ActionFactory and
            // ParameterFactory, from this same object.
            var actionRequestCallbackFactory = new ActionRequestCallbackFactory(uidFactory, logger);
            var actionFactory = new ActionFactory(activityManager, subscriptionActivityManager, actionRequestCallbackFactory, logger);
            var writeAsOneParameterFactory = new WriteAsOneParameterFactory(activityManager, subscriptionActivityManager, logger, actionFactory);
            var parameterFactory = new ParameterFactory(activityManager, subscriptionActivityManager, logger, actionFactory, writeAsOneParameterFactory);
            var actionInformationFactory = new ActionInformationFactory(parameterFactory, logger);

            // These two assignments close that cycle. They must stay ahead of any use that creates
            // action request callbacks, or the forwarders would be given null factories.
            actionRequestCallbackFactory.ParameterFactory = parameterFactory;
            actionRequestCallbackFactory.ActionCallbackFactory = actionInformationFactory;

            var publishMediatorFactory = new PublishMediatorFactory(clientSubsystemSettings, logger);

            var uidActionFactory = new UidActionFactory(activityManager, subscriptionActivityManager, actionRequestCallbackFactory, logger);
            var uidAxisFactory = new UidAxisFactory(activityManager, subscriptionActivityManager, logger);
            // This is a separate instance from parameterFactory, but it shares the same
            // actionFactory and writeAsOneParameterFactory.
            var uidParameterFactory = new UidParameterFactory(activityManager, subscriptionActivityManager, logger, actionFactory, writeAsOneParameterFactory);
            var waveformFactory = new WaveformFactory(uidAxisFactory, uidActionFactory, uidParameterFactory);
            var uidContentFactory = new UidContentFactory(statusSerializer, waveformFactory, uidAxisFactory);

            // The resolver and the result converter depend on each other. The converter takes the
            // resolver in its constructor, so the resolver gets the converter through a property
            // afterwards.
            var uidResolver = new UidResolver(activityManager, subscriptionActivityManager, baseFactory, logger, statusSerializer, actionFactory, actionRequestCallbackFactory, writeAsOneParameterFactory, publishMediatorFactory, uidContentFactory);
            var uidResultConverter = new UidResultConverter(uidResolver, uidContentFactory, logger, dataSerializer);

            // The resolver, uid factory and content factory were all built before the converter
            // existed, so they receive it here. These setters must run before any of the three
            // converts a result.
            uidResolver.UidResultConverter = uidResultConverter;
            uidFactory.ResultConverter = uidResultConverter;
            uidContentFactory.ResultConverter = uidResultConverter;

            var ddTemplateFactory = new DdTemplateFactory(activityManager, subscriptionActivityManager, logger);

            // Both relation factories built here use this relations parameter factory, not the
            // main parameterFactory.
            var relationsParameterFactory = new RelationsParameterFactory(activityManager, subscriptionActivityManager, logger, actionFactory, writeAsOneParameterFactory);
            var refreshRelationBasicFactory = new RefreshRelationFactory(activityManager, subscriptionActivityManager, relationsParameterFactory, logger);
            var unitRelationBasicFactory = new UnitRelationFactory(activityManager, subscriptionActivityManager, relationsParameterFactory, logger);

            var functionalGroupFactory = new FunctionalGroupFactory(activityManager, subscriptionActivityManager, logger);
            // This one instance goes to the block factory, every device, template and historic
            // provider, the top-level group model provider and FactoryCollection.
            var topLevelFunctionalGroupsAliasFactory = new TopLevelFunctionalGroupFactory(uidFactory, functionalGroupFactory, activityManager, subscriptionActivityManager, logger);

            var blockFactory = new BlockFactory(activityManager, subscriptionActivityManager
                , topLevelFunctionalGroupsAliasFactory, parameterFactory, logger, actionFactory, ddTemplateFactory, unitRelationBasicFactory, refreshRelationBasicFactory);

            // The main parameterFactory becomes the access-control provider's device parameter
            // factory, which it passes to each EditModeNode it creates.
            var accessControlFactory = new AccessControlProvider(activityManager, subscriptionActivityManager, logger, parameterFactory);

            var genericNodeFactory = new GenericNodeFactory(activityManager, subscriptionActivityManager, logger);
            var imageFactory = new ImageFactory(activityManager, subscriptionActivityManager, logger, uidResultConverter, baseFactory);

            // OfflineDeviceEditProvider takes its arguments in a different order from the seven
            // providers that follow. Its subscriptionActivityManager comes second and blockFactory
            // third, while the others take topLevelFunctionalGroupsAliasFactory second and
            // subscriptionActivityManager sixth.
            var offlineDeviceEditProvider = new OfflineDeviceEditProvider(activityManager, subscriptionActivityManager
                , blockFactory
                , logger
                , topLevelFunctionalGroupsAliasFactory
                , parameterFactory
                , baseFactory
                , uidResultConverter
                , imageFactory
                , actionFactory, ddTemplateFactory, unitRelationBasicFactory, refreshRelationBasicFactory);

            var offlineDeviceViewProvider = new OfflineDeviceViewProvider(activityManager
                , topLevelFunctionalGroupsAliasFactory
                , parameterFactory
                , blockFactory
                , logger
                , subscriptionActivityManager
                , baseFactory
                , uidResultConverter
                , imageFactory
                , actionFactory, ddTemplateFactory, unitRelationBasicFactory, refreshRelationBasicFactory);

            var onlineDeviceEditProvider = new OnlineDeviceEditProvider(activityManager
                , topLevelFunctionalGroupsAliasFactory
                , parameterFactory
                , blockFactory
                , logger
                , subscriptionActivityManager
                , baseFactory
                , uidResultConverter
                , imageFactory
                , actionFactory, ddTemplateFactory, unitRelationBasicFactory, refreshRelationBasicFactory);

            var onlineDeviceViewProvider = new OnlineDeviceViewProvider(activityManager
                , topLevelFunctionalGroupsAliasFactory
                , parameterFactory
                , blockFactory
                , logger
                , subscriptionActivityManager
                , baseFactory
                , uidResultConverter
                , imageFactory
                , actionFactory, ddTemplateFactory, unitRelationBasicFactory, refreshRelationBasicFactory);

            var templateViewFactory = new TemplateViewFactory(activityManager
                , topLevelFunctionalGroupsAliasFactory
                , parameterFactory
                , blockFactory
                , logger
                , subscriptionActivityManager
                , baseFactory
                , uidResultConverter
                , imageFactory
                , actionFactory, ddTemplateFactory, unitRelationBasicFactory, refreshRelationBasicFactory);

            var templateEditViewFactory = new TemplateEditViewFactory(activityManager
                , topLevelFunctionalGroupsAliasFactory
                , parameterFactory
                , blockFactory
                , logger
                , subscriptionActivityManager
                , baseFactory
                , uidResultConverter
                , imageFactory
                , actionFactory, ddTemplateFactory, unitRelationBasicFactory, refreshRelationBasicFactory);

            var historicViewFactory = new HistoricViewFactory(activityManager
                , topLevelFunctionalGroupsAliasFactory
                , parameterFactory
                , blockFactory
                , logger
                , subscriptionActivityManager
                , baseFactory
                , uidResultConverter
                , imageFactory
                , actionFactory, ddTemplateFactory, unitRelationBasicFactory, refreshRelationBasicFactory);

            var historicEditViewFactory = new HistoricEditViewFactory(activityManager
                , topLevelFunctionalGroupsAliasFactory
                , parameterFactory
                , blockFactory
                , logger
                , subscriptionActivityManager
                , baseFactory
                , uidResultConverter
                , imageFactory
                , actionFactory, ddTemplateFactory, unitRelationBasicFactory, refreshRelationBasicFactory);

            // Each of these three specifier types is registered with its own path string under
            // /Objects/.
            var accessControlModelProvider = new AccessControlModelProvider(accessControlFactory);
            accessControlModelProvider.RegisterAllowedSpecifierType<DeviceSpecifier>("/Objects/DeviceSet/");
            accessControlModelProvider.RegisterAllowedSpecifierType<TemplateSpecifier>("/Objects/TemplateSet/");
            accessControlModelProvider.RegisterAllowedSpecifierType<HistoricSpecifier>("/Objects/HistoricSet/");

            // ModelFactory gets the providers in list order. The specifier registry
            // comes first.
            var modelProviders = new List<IModelProvider>
            {
                accessControlModelProvider,
                new GenericNodeModelProvider(genericNodeFactory),
                new OfflineDeviceEditModelProvider(offlineDeviceEditProvider),
                new OfflineDeviceViewModelProvider(offlineDeviceViewProvider),
                new OnlineDeviceEditModelProvider(onlineDeviceEditProvider),
                new OnlineDeviceViewModelProvider(onlineDeviceViewProvider),
                new TopLevelFunctionalGroupModelProvider(topLevelFunctionalGroupsAliasFactory, activityManager, logger),
                new TemplateModelProvider(templateViewFactory),
                new TemplateEditModelProvider(templateEditViewFactory),
                new HistoricModelProvider(historicViewFactory),
                new HistoricEditModelProvider(historicEditViewFactory)
            };

            var modelFactory = new ModelFactory(modelProviders);

            // The service shares actionRequestCallbackFactory, whose two factories were already
            // assigned above.
            UnsolicitedUiService = new UnsolicitedUiService(actionRequestCallbackFactory, unsolicitedUiActionManager, logger);

            ModelFactory = modelFactory;

            // Ten of the shared instances are exposed here, so code that reads them works with the
            // same objects the model providers use.
            FactoryCollection = new FactoryCollection(unitRelationBasicFactory, refreshRelationBasicFactory, topLevelFunctionalGroupsAliasFactory, parameterFactory, blockFactory, baseFactory, uidResultConverter, imageFactory, ddTemplateFactory, actionFactory);
        }

        /// <summary>
        /// Only CreateWithoutContainer sets this one, while ModelFactory and UnsolicitedUiService
        /// have public setters and can be replaced by callers.
        /// </summary>
        public FactoryCollection FactoryCollection { get; private set; }
        public IModelFactory ModelFactory { get; set; }
        public IUnsolicitedUiService UnsolicitedUiService { get; set; }
    }
}
