/*
 * Element names that the status serializer and the data serializers write and later search for by
 * name, so both directions must use the same constants.
 */
namespace Velledex.CCS.Common.Status.Serializer
{
    public class Constants
    {
        public const string Status = "Status";
        public const string IsSuccessful = "IsSuccessful";
        public const string StatusType = "StatusType";
        public const string StatusData = "StatusData";
        public const string StatusDataType = "StatusDataType";
        public const string ErrorType = "ErrorType";
        public const string ErrorValue = "ErrorValue";

        public const string InnerStatuses = "InnerStatuses";

        public const string EddWrapperErrorCode = "EddWrapperErrorCode";
        public const string EddWrapperErrorType = "EddWrapperErrorType";

        /// <summary>
        /// TypeName and TypeValue hold an enum's assembly-qualified type and its member name.
        /// </summary>
        public const string TypeName = "TypeName";
        public const string TypeValue = "TypeValue";
    }
}
