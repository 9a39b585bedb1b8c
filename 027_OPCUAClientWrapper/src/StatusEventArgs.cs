/*
 * Carries an OPC UA status code for event handlers, together with a list of item values and a
 * context object exposed as Payload.
 */
using System;
using System.Collections.Generic;
using Opc.Ua;

public class StatusEventArgs : EventArgs
{
    private readonly List<Object> _values;

    public StatusCode Status;

    private readonly Object _context;

    internal StatusEventArgs(List<Object> _values, StatusCode statusCode, Object context)
    {
        // Keeps the caller's list itself rather than a copy, so later changes to it show through
        // Items.
        this._values = _values;
        Status = statusCode;
        _context = context;
    }

    public List<object> Items
    {
        get { return _values; }
    }

    public Object Payload
    {
        get { return _context; }
    }
}
