/*
 * Request operation kinds valued by position, from Command at 0 to ReadModifyWrite at 5.
 */
namespace Velledex.CCS.Common.Data.SendRequest
{
    public enum RequestOperation
    {
        Command,
        Read,
        Write,
        DataEx,
        Info,
        ReadModifyWrite,
    }
}
