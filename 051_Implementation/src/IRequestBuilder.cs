using Velledex.CCS.Communication.Interfaces;
using System;

/// <summary>
/// Builds protocol requests and reads their responses.
/// </summary>
public interface IRequestBuilder
{
    /// <summary>
    /// Type expected for responses passed to ReadResponse.
    /// </summary>
    Type ResponseType { get; }

    /// <summary>
    /// Builds a request from its text and a timeout.
    /// </summary>
    RequestBase CreateRequest(string request, uint timeout);

    string ReadResponse(ResponseBase response);
}
