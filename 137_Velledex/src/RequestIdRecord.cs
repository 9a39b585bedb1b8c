/*
 * Stores one unsigned request id as a dependency record and formats it as an indented line naming
 * the id in brackets.
 */
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Fdi.Core;

public class RequestIdRecord : IDependencyRecord, IFormattable
{
    private uint _requestId;

    public uint GetRequestId()
    {
        return _requestId;
    }

    public RequestIdRecord(uint requestId)
    {
        _requestId = requestId;
    }

    public string Format(uint indentationCount, IFormatter formatter)
    {
        string indentation = formatter.GetIndentation(indentationCount);

        // For example, id 7 gives the indentation followed by "DependencyRequestId [7]".
        return string.Format("{0}DependencyRequestId [{1}]", indentation, GetRequestId());
    }
}
