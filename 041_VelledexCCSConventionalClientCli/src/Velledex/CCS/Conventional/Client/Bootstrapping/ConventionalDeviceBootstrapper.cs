/*
 * Adds conventional device support to a client model factory. It first lets the access-control
 * provider accept ConventionalDeviceSpecifier under the conventional device path prefix and hands
 * that provider back to the model factory, then registers two providers, one for device views and
 * one for edit views. Each provider gets its own factory, built from the same activity managers,
 * logger and FactoryCollection members.
 */
using System.Linq;
using Velledex.CCS.Client.Bootstrapping;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Conventional.Client.Client;
using Velledex.CCS.Conventional.Client.Client.Factories;
using Velledex.CCS.Conventional.Client.Client.Providers;
using Velledex.CCS.Conventional.Client.Client.Specifiers;
using Velledex.CCS.InformationModel.Interfaces;


namespace Velledex.CCS.Conventional.Client.Bootstrapping
{
    public class ConventionalDeviceBootstrapper 
    {
        /// <summary>
        /// The collection supplies most view-building factories; activity manager, logger and
        /// subscription activity manager come in separately and go to both factories unchanged.
        /// </summary>
        public void InjectIntoClient(
            IModelFactory modelFactory, 
            IActivityManager activityManager,
            FactoryCollection collection,
            ILogger logger,
            ISubscriptionActivityManager subscriptionActivityManager) 
        {
            // Picks the first registered provider implementing IAccessControlModelProvider, or
            // null when none is registered.
            var accessControlProvider = modelFactory.Providers.OfType<IAccessControlModelProvider>().FirstOrDefault();
            if (accessControlProvider != null)
            {
                // The allowed specifier type is tied to the device view prefix, the same path root
                // the conventional device objects live under.
                accessControlProvider.RegisterAllowedSpecifierType<ConventionalDeviceSpecifier>(
                    ConventionalConstants.ConventionalDeviceViewPrefixPath);
            }

            // Follows the specifier registration, so the provider object handed back already has
            // the new allowed type recorded.
            modelFactory.ReRegisterProvider(accessControlProvider);

            // Both factory argument lists are identical and follow the constructor's parameter
            // order, so a new dependency has to be added to both registrations.
            modelFactory.RegisterProvider(
                new ConventionalDeviceViewProvider(
                    new ConventionalDeviceViewFactory(
                        activityManager,
                        collection.TopLevelFunctionalGroupFactory,
                        collection.ParameterFactory,
                        collection.BlockFactory,
                        logger,
                        subscriptionActivityManager,
                        collection.BaseTFactory,
                        collection.UidResultConverter,
                        collection.ImageFactory,
                        collection.ActionFactory,
                        collection.DDTemplateFactory,
                        collection.UnitRelationFactory,
                        collection.RefreshRelationFactory)));

            // Registered after the view provider with a separate factory instance, so the two
            // providers share no factory object, only the dependencies inside them.
            modelFactory.RegisterProvider(
                new ConventionalDeviceEditViewProvider(
                    new ConventionalDeviceEditViewFactory(
                        activityManager,
                        collection.TopLevelFunctionalGroupFactory,
                        collection.ParameterFactory,
                        collection.BlockFactory,
                        logger,
                        subscriptionActivityManager,
                        collection.BaseTFactory,
                        collection.UidResultConverter,
                        collection.ImageFactory,
                        collection.ActionFactory,
                        collection.DDTemplateFactory,
                        collection.UnitRelationFactory,
                        collection.RefreshRelationFactory)));
        }
    }
}
