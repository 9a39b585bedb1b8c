using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using System;

/// <summary>
/// A moniker resolved under a parent reference identifier.
/// </summary>
public class MonikerReference
{
    private ReferenceIdentifier reference;

    private string moniker;

    private uint sequence;

    /// <summary>
    /// Gets the parent reference identifier.
    /// </summary>
    /// <returns>
    /// The parent reference identifier.
    /// </returns>
    public ReferenceIdentifier GetReference()
    {
        return this.reference;
    }

    /// <summary>
    /// Gets the moniker.
    /// </summary>
    /// <returns>
    /// The moniker.
    /// </returns>
    public string GetMoniker()
    {
        return this.moniker;
    }

    /// <summary>
    /// Sets the moniker.
    /// </summary>
    /// <param name="moniker">The moniker.</param>
    public void SetMoniker(string moniker)
    {
        this.moniker = moniker;
    }

    /// <summary>
    /// Gets the sequence number.
    /// </summary>
    /// <returns>
    /// The sequence number.
    /// </returns>
    public uint GetSequence()
    {
        return this.sequence;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MonikerReference"/> class.
    /// </summary>
    /// <param name="parentReferenceIdentifier">The parent reference identifier.</param>
    /// <param name="sequence">The sequence number.</param>
    /// <param name="moniker">The moniker.</param>
    public MonikerReference(ReferenceIdentifier parentReferenceIdentifier, uint sequence, string moniker)
    {
        // Parent must be non-null and the moniker non-empty; the sequence is unchecked, so zero is
        // allowed.
        if (ReferenceEquals(parentReferenceIdentifier, null))
        {
            throw new ArgumentNullException("parentReferenceIdentifier");
        }

        if (string.IsNullOrEmpty(moniker))
        {
            // The message text is the literal "monikor" and is passed as the message, not as a
            // parameter name.
            throw new ArgumentException("monikor");
        }

        this.reference = parentReferenceIdentifier;
        this.moniker = moniker;
        this.sequence = sequence;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MonikerReference"/> class.
    /// </summary>
    /// <param name="translateMonikerSpecifier">The translate moniker specifier.</param>
    /// <param name="sequence">The sequence number.</param>
    public MonikerReference(TranslateMonikerSpecifier translateMonikerSpecifier, uint sequence)
    {
        if (ReferenceEquals(translateMonikerSpecifier, null))
        {
            throw new ArgumentNullException("translateMonikerSpecifier");
        }

        this.reference = translateMonikerSpecifier.ParentReferenceIdentifier;
        this.moniker = translateMonikerSpecifier.Moniker;
        this.sequence = sequence;
    }
}
