/*
 * Five error categories numbered 0 to 4, where 0 means no error.
 */
namespace Velledex.CdbServices.FfLib.Interfaces
{
    public enum FflibErrorClass
    {
        FflibNoError = 0,
        FflibStackError,
        FflibCommunicationError,
        FflibResponseCodeError,
        FflibApplicationError
    }
}
