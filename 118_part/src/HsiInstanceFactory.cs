using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Contexts;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Communication.Common.Interfaces;
using Velledex.CCS.Communication.Hsi.Interfaces;
using Velledex.CCS.Communication.Interfaces;
using Velledex.CCS.Diagnostics;
using Velledex.CCS.HsiServices.Interfaces;

namespace Velledex.CCS.Communication.Common.Implementation;

public class HsiInstanceFactory : IHsiInstanceFactory
{
    public event Action<string, bool> HostConnectionEvent;

    private readonly IDictionary<Type, IHsiProvider> _hsiProvidersByType = new Dictionary<Type, IHsiProvider>();
    private readonly IDictionary<object, IHsiComm> _hsiCommsBySid = new Dictionary<object, IHsiComm>();
    private readonly object _lockForDictionaryAccess = new object();
    private readonly ILogger _logger;
    private readonly IHsiResolver _hsiResolver;
    private readonly IHsiConfigurations _hsiConfigurations;
    private static readonly object lockForStatic;
    private bool _isShutdown = false;

    public HsiInstanceFactory(IHsiResolver hsiResolver, IHsiConfigurations hsiConfigurations, IEnumerable<IHsiProvider> providerlist, ILogger logger)
    {
        _logger = logger;
        _hsiResolver = hsiResolver ?? throw new ArgumentNullException("hsiResolver");
        _hsiConfigurations = hsiConfigurations ?? throw new ArgumentNullException("hsiConfigurations");
        if (providerlist == null)
        {
            throw new ArgumentNullException("providerlist");
        }

        foreach (var hsiProvider in providerlist)
        {
            // Providers are keyed by their runtime type, which must equal the HsiProviderType
            // named in a configuration for FindProviderFromConfig to match; two instances of the
            // same type are rejected.
            if (_hsiProvidersByType.ContainsKey(hsiProvider.GetType()))
            {
                string message = string.Format("Duplicate HSI provider <{0}>.", hsiProvider);
                throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.UNABLE_TO_ADD_HSI_PROVIDER), message);
            }
            else
            {
                _hsiProvidersByType.Add(hsiProvider.GetType(), hsiProvider);
            }
        }

        // This subscription is the only link to configuration removal; Shutdown detaches it again.
        hsiConfigurations.HsiConfigurationRemoved += HsiConfigurationRemovedHandler;
    }

    /// <summary>
    /// Creates an IHsiComm based on sendSpec provided.
    /// </summary>
    /// <param name="sendSpec">Contains information and content necessary to create an IHsiComm.</param>
    /// <returns>IHsiComm with universal identifier set to refer to IHsiComm from collection.</returns>
    public IHsiComm CreateHsiComm(SpecifierBase sendSpec)
    {
        if (sendSpec == null)
        {
            throw new ArgumentNullException(nameof(sendSpec));
        }

        lock (_lockForDictionaryAccess)
        {
            // The shutdown flag is read under its own lock, but the lookup and creation that
            // follow run outside it, so a Shutdown that starts after this check can still be
            // followed by a new comm being cached.
            if (_isShutdown)
            {
                throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.HSI_NOT_FOUND), string.Format("HsiInstanceFactory was shutdown"));
            }
        }

        var sendDirectRequest = sendSpec as SendDirectRequestSpecifier;

        HsiInstanceSpecifier hsiSpecifier = null;

        if (sendDirectRequest != null)
        {
            // A direct request names its HSI explicitly; every other specifier is resolved from
            // its device.
            hsiSpecifier = _hsiResolver.FindHsi(sendDirectRequest.HsiSid);
        }
        else
        {
            hsiSpecifier = _hsiResolver.FindDeviceHsi(sendSpec.Device);
        }

        if (hsiSpecifier == null)
        {
            throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.HSI_NOT_FOUND), string.Format("Unable to find Hsi for device [{0}]", sendSpec.Device));
        }

        return CreateCommObject(hsiSpecifier, sendSpec.Context);
    }

    /// <summary>
    /// Creates or returns an IHsiComm from collection
    /// </summary>
    /// <param name="hsiSpecifier">Hsi configuration for creation.</param>
    /// <param name="context">Call context recorded with the creation latency.</param>
    /// <returns>IHsiComm from the collection or creates a new IHsiComm if it is not in the collection.</returns>
    private IHsiComm CreateCommObject(HsiInstanceSpecifier hsiSpecifier, CallContext context)
    {
        IHsiComm comm;
        // The cache is guarded by a static lock shared by every factory instance, not by
        // _lockForDictionaryAccess, so creation, removal and shutdown of comms serialize across
        // all factories in the process.
        lock (lockForStatic)
        {
            // Comms are cached per HsiSid, so a second request for the same HSI returns the
            // existing instance without touching configuration, provider or latency recording.
            if (_hsiCommsBySid.TryGetValue(hsiSpecifier.HsiSid, out comm) == false)
            {
                LatencyItem latency = new LatencyItem();
                // try to create and add the IHsiComm object
                latency.Start();
                // Get the IHsiConfiguration
                var hsiConfig = _hsiConfigurations.GetConfig(hsiSpecifier);

                if (hsiConfig != null)
                {
                    // Create new instance of IHsiComm
                    var provider = FindProviderFromConfig(hsiConfig);

                    if (provider != null)
                    {
                        comm = provider.Create(hsiConfig);
                        // Subscribing before Initialize lets connection changes raised during
                        // initialization reach HostConnectionEvent.
                        comm.HostConnectionEvent += this.HostConnectionHandler;
                        comm.Initialize();

                        // The comm is cached only after Initialize returns; if Create or
                        // Initialize throws, nothing is added and the next request tries again,
                        // while the event subscription on the failed comm stays attached.
                        _hsiCommsBySid.Add(hsiSpecifier.HsiSid, comm);
                        // Latency is stopped only on success, so the recorded time covers config
                        // lookup, provider creation and initialization of a cached comm.
                        latency.Stop();
                        //  Insert latency record with CallContext
                        DiagnosticCollector.StaticRecord(hsiSpecifier.HsiSid.Sid, new CreateHsiEvent(hsiSpecifier, context, latency));
                    }
                    else
                    {
                        throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.PROVIDER_NOT_FOUND), string.Format("Provider not found for <{0}>.", hsiConfig.HsiInstanceSpec.HsiProviderType), null);
                    }
                }
                else
                {
                    throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.HSI_CONFIGURATION_NOT_FOUND), string.Format("Hsi Configuration not found for <{0}>.", hsiSpecifier.HsiSid));
                }
            }
        }
        return comm;
    }

    /// <summary>
    /// Resolves HSI provider responsible for the given Hsi Configuration. 
    /// </summary>
    /// <param name="iHsiConfig">Hsi configuration which needs to be resolved with Hsi provider.</param>
    /// <returns>Hsi provider if match found else null.</returns>
    private IHsiProvider FindProviderFromConfig(IHsiConfiguration iHsiConfig)
    {
        if (iHsiConfig == null)
        {
            throw new ArgumentNullException("iHsiConfig");
        }

        IHsiProvider hsiProvider;
        // TryGetValue leaves hsiProvider null when no provider of that type was registered, which
        // the caller turns into PROVIDER_NOT_FOUND.
        this._hsiProvidersByType.TryGetValue(iHsiConfig.HsiInstanceSpec.HsiProviderType, out hsiProvider);

        return hsiProvider;
    }

    /// <summary>
    /// Creates an IHsiComm based on identifierSpec provided.
    /// </summary>
    /// <param name="identifierSpec">Specifier holding the unique identifier for an IHsiComm.</param>
    /// <returns>IHsiComm with specified universal identifier else throw HsiInstanceFactory exception.</returns>
    public IHsiComm CreateHsiComm(IdentifyDeviceSpecifier identifierSpec)
    {
        if (identifierSpec == null)
        {
            throw new ArgumentNullException(nameof(identifierSpec));
        }

        HsiInstanceSpecifier hsiSpecifier;
        lock (_lockForDictionaryAccess)
        {
            if (_isShutdown)
            {
                throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.HSI_NOT_FOUND), string.Format("HsiInstanceFactory was shutdown"));
            }
        }
        // As in the other overload, a null result from FindHsi is checked here before
        // hsiSpecifier.HsiSid is read in CreateCommObject.
        hsiSpecifier = _hsiResolver.FindHsi(identifierSpec.HsiSid);
        if (hsiSpecifier == null)
        {
            throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.HSI_NOT_FOUND), string.Format("Unable to find Hsi for HsiSid [{0}]", identifierSpec.HsiSid));
        }
        return CreateCommObject(hsiSpecifier, identifierSpec.Context);
    }

    /// <summary>
    /// Removes an IHsiComm from the collection.
    /// </summary>
    /// <param name="hsiSpec">Specifier of an IHsiComm that needs to be removed from collection.</param>
    public void RemoveHsiComm(HsiInstanceSpecifier hsiSpec)
    {
        if (hsiSpec == null)
        {
            throw new ArgumentNullException(nameof(hsiSpec));
        }

        // I'm going to have to try to remove it if the key is in the dictionary
        try
        {
            lock (lockForStatic)
            {
                IHsiComm comm;
                // Removing an HSI that was never created, or was already removed, does nothing.
                this._hsiCommsBySid.TryGetValue(hsiSpec.HsiSid, out comm);

                if (comm != null)
                {
                    // The comm is shut down before it leaves the cache; if Shutdown throws, the
                    // entry stays cached and the failure is wrapped as PROVIDER_NOT_FOUND.
                    comm.Shutdown();
                    comm.HostConnectionEvent -= HostConnectionHandler;
                    this._hsiCommsBySid.Remove(hsiSpec.HsiSid);
                }
            }
        }
        catch (Exception ex)
        {
            throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.PROVIDER_NOT_FOUND), string.Format("Exception removing HSI from collection for <{0}>.", hsiSpec.HsiSid), ex);
        }
    }

    public void Shutdown()
    {
        try
        {
            lock (_lockForDictionaryAccess)
            {
                _isShutdown = true;
            }

            // Unsubscribing before clearing keeps configuration-removal events from calling
            // RemoveHsiComm while the cache is being emptied.
            _hsiConfigurations.HsiConfigurationRemoved -= HsiConfigurationRemovedHandler;

            lock (lockForStatic)
            {
                if (_hsiCommsBySid.Count > 0)
                {
                    using (IEnumerator<KeyValuePair<object, IHsiComm>> enumerator = this._hsiCommsBySid.GetEnumerator())
                    {
                        KeyValuePair<object, IHsiComm> keyValuePair;
                        while (enumerator.MoveNext())
                        {
                            keyValuePair = enumerator.Current;
                            // A throwing comm aborts the loop, so later comms are not shut down
                            // and the cache is not cleared; _isShutdown is already set, so new
                            // creations are refused regardless.
                            keyValuePair.Value.Shutdown();
                            keyValuePair.Value.HostConnectionEvent -= HostConnectionHandler;
                        }
                    }
                    _hsiCommsBySid.Clear();
                }
            }
        }
        catch (Exception ex)
        {
            throw new StatusException(new Status(StatusCodes.CommunicationManagerStatus.PROVIDER_NOT_FOUND), "Exception while shutting down.", ex);
        }
    }

    /// <summary>
    /// Handle events on HSI configurations removed 
    /// </summary>
    private void HsiConfigurationRemovedHandler(object sender, EventArgs<HsiInstanceSpecifier> e)
    {
        RemoveHsiComm(e.Value);
    }

    private void HostConnectionHandler(string host, bool connected)
    {
        // Relays each comm's connection change unchanged; handlers run on the thread that raised
        // the comm event.
        HostConnectionEvent?.Invoke(host, connected);
    }

    static HsiInstanceFactory()
    {
        lockForStatic = new object();
    }
}
