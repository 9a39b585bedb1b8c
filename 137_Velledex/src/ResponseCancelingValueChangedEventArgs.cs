using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.View;
using Velledex.CCS.Fdi.Core;
using System.Collections.Generic;

/// <summary>
/// Event arguments for keyword value changed events with response code.
/// </summary>
public class ResponseCancelingValueChangedEventArgs : ValueChangedEventArgs
{
    /// <summary>
    /// The response canceling.
    /// </summary>
    public readonly ViewEnum View;

    /// <summary>
    /// Initializes a new instance of the <see cref="ResponseCancelingValueChangedEventArgs"/> class.
    /// </summary>
    /// <param name="responseCanceling"> The response code. </param>
    /// <param name="systemId"> The source system id. </param>
    /// <param name="args"> The event args. </param>
    public ResponseCancelingValueChangedEventArgs(ViewEnum responseCanceling, SystemId systemId, ValueChangedEventArgs args)
        : base(systemId, false)
    {
        // Only the view is taken from the arguments; the base is built with the given system id
        // and false, so no other field of the incoming event carries over.
        this.View = responseCanceling;
        // Values are copied into this instance's own list, so later additions here do not change
        // the list of the wrapped event.
        this.ValueList.AddRange(args.ValueList);
    }
}
