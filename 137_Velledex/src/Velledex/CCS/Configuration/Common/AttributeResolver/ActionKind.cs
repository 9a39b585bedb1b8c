namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    /// <summary>
    /// The state an aggregate attribute resolver is in while it walks the terms of a variable
    /// reference. A simple reference is the default state (0), which a final term without prefix
    /// also falls back to; a complex reference starts in Read and moves on to Execute, Reset or
    /// Write.
    /// </summary>
    public enum ActionKind
    {
        Unknown,
        Start,
        Read,
        Execute,
        Reset,
        Write,

        // Other spellings of the members above.
        Simple = Unknown,
    }
}
