/*
 * Names the attributes a value can carry; IsModified is 0, Quality is 1 and TimeStamp is 2.
 */
namespace Velledex.CCS.Configuration.Interfaces.Specifiers
{
    public enum ValueAttributeNameEnum
    {
        IsModified,
        Quality,
        TimeStamp,

        // Other spellings of the members above.
        DataQualityAttribute = Quality,
        QUALITY = Quality,
        QualityAttributeName = Quality,
        TIMESTAMP = TimeStamp,
        Timestamp = TimeStamp,
        TimestampAttribute = TimeStamp,
        UpdateTimeStamp = TimeStamp,
    }
}
