/*
 * Pairs a publishing callback with an arbitrary context object so the two travel together as one
 * value, and either can be read or replaced later through get/set methods.
 */
using System;
using Velledex.CCS.Client.Interfaces.Results;
using Velledex.CCS.Common.Subscription.Interfaces;

public class PublishingHost<T>
    where T : PublishModelResult
{
    private IPublishing<T, SubscribeToModelGoneResult> _publishing;
    private Object _context;

    #region Constructor / Destructor

    /// <summary>
    /// Only the callback is checked for null, and contextData may be null.
    /// </summary>
    public PublishingHost(IPublishing<T, SubscribeToModelGoneResult> hostCallback, Object contextData)
    {
        if (hostCallback == null)
        {
            throw new ArgumentNullException("hostCallback", "hostCallback cannot be null");
        }
        SetPublishing(hostCallback);
        SetContext(contextData);
    }

    #endregion

    public IPublishing<T, SubscribeToModelGoneResult> GetPublishing()
    {
        return _publishing;
    }

    /// <summary>
    /// Unlike the constructor, this accepts null, so GetPublishing can later return null.
    /// </summary>
    public void SetPublishing(IPublishing<T, SubscribeToModelGoneResult> publishing)
    {
        _publishing = publishing;
    }

    public Object GetContext()
    {
        return _context;
    }

    public void SetContext(Object context)
    {
        _context = context;
    }
}
