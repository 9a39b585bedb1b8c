using System;
using Velledex.CCS.Communication.Interfaces;

/// <summary>
/// Definition, RequestId and RequestData are each set only once, by the constructor, because their
/// setters are private; the definition and data are never null afterwards.
/// </summary>
public class HartRequest : RequestBase2
{
    /// <summary>
    /// Command definition
    /// </summary>
    private ReferenceCommandRequest definition;

    /// <summary>
    /// Request identifier
    /// </summary>
    private uint requestId;

    /// <summary>
    /// Hart Request Data
    /// </summary>
    private HartRequestData hartRequestData;

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="commandDefinition">Command definition</param>
    /// <param name="hartRequestData">HART request data</param>
    /// <param name="requestId">Request identifier</param>
    public HartRequest(ReferenceCommandRequest commandDefinition, HartRequestData hartRequestData, uint requestId)
    {
        // Both references are checked before any field is assigned, so a thrown exception never
        // leaves a half-initialised request.
        if (commandDefinition == null)
        {
            throw new ArgumentNullException(nameof(commandDefinition));
        }

        if (hartRequestData == null)
        {
            throw new ArgumentNullException(nameof(hartRequestData));
        }

        this.Definition = commandDefinition;
        // RequestId is the only argument not checked, so any value, zero included, is accepted.
        this.RequestId = requestId;
        this.RequestData = hartRequestData;
    }

    /// <summary>
    /// Gets command definition
    /// </summary>
    public ReferenceCommandRequest Definition
    {
        get
        {
            return this.definition;
        }

        // The private setter assigns without a null check, so any later use inside this class must
        // keep the constructor's non-null rule.
        private set
        {
            this.definition = value;
        }
    }

    /// <summary>
    /// Gets request identifier
    /// </summary>
    public uint RequestId
    {
        get
        {
            return this.requestId;
        }

        private set
        {
            this.requestId = value;
        }
    }

    /// <summary>
    /// Gets HART Request Data
    /// </summary>
    public HartRequestData RequestData
    {
        get
        {
            return this.hartRequestData;
        }

        private set
        {
            this.hartRequestData = value;
        }
    }
}
