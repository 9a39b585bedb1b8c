using Velledex.DeviceScreens.Common.Interfaces;
using System;
using ILogger = Velledex.CCS.Common.Logging.Interfaces.ILogger;

#nullable enable

namespace Velledex.DeviceScreens.ViewModel.Factories;

/// <inheritdoc cref="INavigationMenuItemListBuilderFactory" />
public class NavigationMenuItemListBuilderFactory(IUidItemListProvider uidItemListProvider, INavigationItemViewModelFactory navigationItemViewModelFactory, ILogger logger) : INavigationMenuItemListBuilderFactory
{
    /// <summary>
    /// The uid item list provider passed to the created builders.
    /// </summary>
    protected readonly IUidItemListProvider UidItemListProvider = uidItemListProvider ?? throw new ArgumentNullException(nameof(uidItemListProvider));
    /// <summary>
    /// The navigation item view model factory passed to the created builders.
    /// </summary>
    protected readonly INavigationItemViewModelFactory NavigationItemViewModelFactory = navigationItemViewModelFactory ?? throw new ArgumentNullException(nameof(navigationItemViewModelFactory));
    /// <summary>
    /// The logger passed to the created builders.
    /// </summary>
    protected readonly ILogger Logger = logger ?? throw new ArgumentNullException(nameof(logger));

    /// <inheritdoc cref="INavigationMenuItemListBuilderFactory.CreateBuilder" />
    public virtual INavigationMenuItemListBuilder CreateBuilder()
    {
        // Each call returns a fresh builder that shares the three dependencies checked at
        // construction, so builders hold no list state in common with one another.
        return new Navigation.ListBuilders.NavigationMenuItemListBuilder(this.UidItemListProvider, this.NavigationItemViewModelFactory, this.Logger);
    }
}
