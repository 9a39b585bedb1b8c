using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.ExternalServices.PackageServices.Interfaces;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.ReferenceBuilder;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

/// <summary>
/// TopLevelMenuBuilderBase class
/// </summary>
public abstract class TopLevelMenuBuilderBase : ITopLevelMenuBuilder
{
    /// <summary>
    /// The eddService
    /// </summary>
    private IEddService eddService;
    /// <summary>
    /// The package service
    /// </summary>
    private readonly IPackageService packageService;
    /// <summary>
    /// The current system id the DDs being processed are for
    /// </summary>
    private readonly SystemId systemId;
    /// <summary>
    /// The logger
    /// </summary>
    private ILogger logger;
    /// <summary>
    /// The builder type
    /// </summary>
    private Type builderType;

    /// <summary>
    /// Gets the eddService
    /// </summary>
    /// <returns>The eddService</returns>
    protected IEddService GetEddService()
    {
        return eddService;
    }

    /// <summary>
    /// Sets the eddService
    /// </summary>
    /// <param name="value">The value.</param>
    private void SetEddService(IEddService value)
    {
        eddService = value;
    }

    /// <summary>
    /// Gets the logger
    /// </summary>
    /// <returns>The logger</returns>
    protected ILogger GetLogger()
    {
        return logger;
    }

    /// <summary>
    /// Sets the logger
    /// </summary>
    /// <param name="value">The value.</param>
    private void SetLogger(ILogger value)
    {
        logger = value;
    }

    /// <summary>
    /// Gets the type of the builder.
    /// </summary>
    /// <value>
    /// The type of the builder.
    /// </value>
    public Type BuilderType
        => builderType;

    /// <summary>
    /// Sets the type of the builder.
    /// </summary>
    /// <param name="value">The value.</param>
    public void SetBuilderType(Type value)
    {
        builderType = value;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TopLevelMenuBuilderBase" /> class.
    /// </summary>
    /// <param name="eddService"></param>
    /// <param name="packageService"></param>
    /// <param name="systemId"></param>
    /// <param name="logger"></param>
    /// <exception cref="ArgumentNullException">
    /// eddService
    /// or
    /// packageService
    /// or
    /// systemId
    /// </exception>
    protected TopLevelMenuBuilderBase(IEddService eddService, IPackageService packageService, SystemId systemId, ILogger logger)
    {
        // eddService, packageService and systemId are checked here so later calls never see them
        // null; logger is not checked, yet the log call below dereferences it.
        if (eddService == null)
        {
            throw new ArgumentNullException("eddService");
        }

        if (packageService == null)
        {
            throw new ArgumentNullException("packageService");
        }

        if (systemId == null)
        {
            throw new ArgumentNullException("systemId");
        }

        // The services and system id are stored before the creation entry is logged, so the
        // builder is fully set up by the time it announces itself.
        SetEddService(eddService);
        this.packageService = packageService;
        this.systemId = systemId;
        SetLogger(logger);

        // GetType() gives the concrete derived class, so the log entry names the actual builder
        // rather than this base type.
        GetLogger().Log(new LogEntry($"{GetType().Name} created", new List<string> { "General", "LifetimeManagement" }));
    }

    /// <summary>
    /// Gets the top level menus.
    /// </summary>
    /// <param name="getTopLevelMenuSpecifier"></param>
    /// <param name="context"></param>
    /// <returns>
    /// GetTopLevelMenusResult
    /// </returns>
    public abstract GetTopLevelMenusResult GetTopLevelMenus(GetTopLevelMenuSpecifier getTopLevelMenuSpecifier, CallHandleContext context);

    /// <summary>
    /// Gets the names of the non spec top level menus.
    /// </summary>
    /// <returns>The names of the top level menus that are not defined as the specification menus</returns>
    /// <exception cref="StatusException"></exception>
    protected IEnumerable<string> GetNonDdSpecMenuNames()
    {
        // Non-DD-specified menus come from the package service for the current system id, not from
        // the device description itself.
        var getNonDdSpecMenusResult = packageService.GetNonDdSpecMenus(systemId);
        // A failed lookup raises a StatusException carrying the service status, so callers get an
        // error rather than an empty menu list.
        if (!getNonDdSpecMenusResult.Status.IsSuccessful)
            throw new StatusException(getNonDdSpecMenusResult.Status, $"Unable to get Non-DD-Specified menus.");

        // The menus are returned as the service gave them, with no copy, filtering or null check.
        return getNonDdSpecMenusResult.Menus;
    }
}
