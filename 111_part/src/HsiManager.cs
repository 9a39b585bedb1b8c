/*
 * Routes each request to a communication instance that the injected factory produces for that
 * request's specifier, and forwards the factory's host connection notifications through its own
 * event. Every queue method asks the factory for an instance on each call and hands it the
 * specifier together with the caller's AsyncResult, so completing that result is left to the
 * instance.
 */
using System;
using Velledex.CCS.Common.Async;
using Velledex.CCS.Communication.Common.Interfaces;
using Velledex.CCS.Communication.Interfaces;

namespace Velledex.CCS.Communication.Implementation;

/// <summary>
/// Manages all HSI operations for all the communication interface instances.
/// </summary>
public class HsiManager : IHsiManager
{
    private readonly IHsiInstanceFactory hsiInstanceFactory;

    /// <summary>
    /// Raised when the connection state of a host changes.
    /// </summary>
    public event Action<string, bool> HostConnectionEvent;

    /// <summary>
    /// Initializes a new instance of the <see cref="HsiManager"/> class.
    /// </summary>
    public HsiManager(IHsiInstanceFactory hsiInstanceFactory)
    {
        if (hsiInstanceFactory == null)
        {
            throw new ArgumentNullException(nameof(hsiInstanceFactory));
        }

        this.hsiInstanceFactory = hsiInstanceFactory;
        // Subscribing in the constructor means connection changes reported by the factory reach
        // this class's subscribers from construction on.
        this.hsiInstanceFactory.HostConnectionEvent += this.OnhsiInstanceFactoryHostConnectionEvent;
    }

    void OnhsiInstanceFactoryHostConnectionEvent(string hostPath, bool connected)
    {
        // Without subscribers the change is not passed on.
        if (HostConnectionEvent != null)
        {
            HostConnectionEvent(hostPath, connected);
        }
    }

    public void QueueHsiCancelRequest(
        CancelRequestSpecifier specifier,
        AsyncResult<CancelRequestResult> cancelRequestAsyncResult)
    {
        this.hsiInstanceFactory.CreateHsiComm(specifier).CancelRequest(specifier, cancelRequestAsyncResult);
    }

    public void QueueHsiSendRequest(
        SpecifierBase sendSpec,
        AsyncResult<SendRequestResult> sendRequestAsyncResult)
    {
        // Only the send path checks its arguments here; cancel and identify requests pass their
        // specifier straight to the factory.
        if (sendSpec == null)
        {
            throw new ArgumentNullException(nameof(sendSpec));
        }

        if (sendRequestAsyncResult == null)
        {
            throw new ArgumentNullException(nameof(sendRequestAsyncResult));
        }

        this.hsiInstanceFactory.CreateHsiComm(sendSpec).QueueSendRequest(sendSpec, sendRequestAsyncResult);
    }

    public void QueueHsiIdentifyDevice(
        IdentifyDeviceSpecifier identifySpec,
        AsyncResult<IdentifyDeviceResult> identifyDeviceAsyncResult)
    {
        this.hsiInstanceFactory.CreateHsiComm(identifySpec).QueueIdentifyRequest(identifySpec, identifyDeviceAsyncResult);
    }
}
