using System;

/// <summary>
/// Reads the running action from the result of an invocation.
/// </summary>
public interface IActionResultReader
{
    /// <summary>
    /// Gets the running action from a finished invocation.
    /// </summary>
    IRunningAction ReadActionResult<TSpecifier, TResult>(TSpecifier specifier, IAsyncResult asyncResult);
}
