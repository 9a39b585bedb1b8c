/*
 * Five error categories, 0 to 4, matching FflibErrorClass value for value.
 */
namespace Velledex.CdbServices.FfLib.Interfaces
{
    public enum FflibErrorType
    {
        FflibNoError = 0,
        FflibFflibStackError,
        FflibCommunicationError,
        FflibResponseCodeError,
        FflibApplicationError,
    }
}
