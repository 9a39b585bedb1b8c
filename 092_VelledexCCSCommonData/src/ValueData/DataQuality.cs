/*
 * Describes how trustworthy a value is, using a primary QualityEnum, optional extra detail and a
 * secondary quality. Three properties sort the primary quality into default, error and usable
 * groups, and IsUsable falls back on IsError for any state it does not list. Quality and
 * AdditionalInformation are fixed by the constructor, while SecondaryQuality can still change.
 * Equality and hashing look only at Quality and AdditionalInformation, so instances that differ
 * only in secondary quality compare equal.
 */
using System;

namespace Velledex.CCS.Common.Data.ValueData
{
    public class DataQuality
    {
        /// <summary>
        /// With no arguments, both qualities are Good and there is no additional information.
        /// </summary>
        public DataQuality(QualityEnum quality = QualityEnum.Good, object additionalInformation = null, QualityEnum secondaryQaulity = QualityEnum.Good)
        {
            Quality = quality;
            AdditionalInformation = additionalInformation;
            SecondaryQuality = secondaryQaulity;
        }
        #region Properties
        public QualityEnum Quality { get; private set; }
        public QualityEnum SecondaryQuality { get; set; }

        /// <summary>
        /// Additional information about the quality (e.g. Device Communication Error details)
        /// </summary>
        public object AdditionalInformation { get; private set; }

        /// <summary>
        /// True only for the four default-value qualities, and these still count as usable because
        /// none of them is an error state.
        /// </summary>
        public bool IsDefault
        {
            get
            {
                switch (Quality)
                {
                    case QualityEnum.FileDefaultValue:
                        return true;
                    case QualityEnum.DdDefaultValue:
                        return true;
                    case QualityEnum.HostDefaultValue:
                        return true;
                    case QualityEnum.ExternalDefaultValue:
                        return true;
                    default:
                        return false;
                }
            }
        }

        public bool IsError
        {
            get
            {
                switch (Quality)
                {
                    case QualityEnum.StatusError:
                        return true;
                    case QualityEnum.DeviceCommunicationError:
                        return true;
                    case QualityEnum.DeviceError:
                        return true;
                    case QualityEnum.InvalidDataFromDevice:
                        return true;
                    default:
                        return false;
                }
            }
        }
        /// <summary>
        /// Determines whether the value data has a usable quality. Usable values are used in commands and methods.
        /// </summary>
        /// <value>
        ///   <c>true</c> if it has a usable quality; otherwise, <c>false</c>.
        /// </value>
        public bool IsUsable
        {
            get
            {
                switch (Quality)
                {
                    case QualityEnum.Good:
                        return true;
                    case QualityEnum.RefreshPending:
                        return false;
                    case QualityEnum.FailedToExecuteVariableRefreshAction:
                        return false;
                    case QualityEnum.ConfigChanged:
                        return false;
                    case QualityEnum.Invalidated:
                        return false;
                    // Any quality not listed above is usable unless it is an error:
                    // DeviceCommunicationError gives false and HostDefaultValue gives true.
                    default:
                        return !IsError;
                }
            }
        }
        #endregion

        #region Equatable member
        /// <summary>
        /// Has the same effect as the public SecondaryQuality setter, and the result of Equals or
        /// GetHashCode does not change, since both ignore the secondary quality.
        /// </summary>
        public void UpdateSecondaryQuality(QualityEnum secondaryQualityNewValue)
        {
            SecondaryQuality = secondaryQualityNewValue;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is DataQuality))
            {
                return false;
            }

            var other = obj as DataQuality;

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (Quality != other.Quality)
            {
                return false;
            }

            // This == compares object references, so it is true for the same instance or for both
            // null; two separately boxed equal numbers, such as 5 and 5, fall through to Equals
            // below.
            if (AdditionalInformation == other.AdditionalInformation)
            {
                return true;
            }

            // At this point only one side can be null, which makes the two unequal.
            if (AdditionalInformation == null)
            {
                return false;
            }

            if (other.AdditionalInformation == null)
            {
                return false;
            }
            return AdditionalInformation.Equals(other.AdditionalInformation);
        }

        /// <summary>
        /// Agrees with Equals as long as the information's own Equals and GetHashCode agree; null
        /// information hashes to the quality alone.
        /// </summary>
        public override int GetHashCode()
        {
            if (AdditionalInformation == null)
            {
                return Convert.ToInt32(Quality);
            }

            return Convert.ToInt32(Quality) ^ AdditionalInformation.GetHashCode();
        }
        #endregion
    }
}
