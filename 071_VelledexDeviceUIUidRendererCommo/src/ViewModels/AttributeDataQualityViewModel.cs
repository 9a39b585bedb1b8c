using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Status;
using Velledex.Utilities.Common.ViewModels;
using Velledex.DeviceUI.UidRenderer.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
    /// <summary>
    /// Attribute Data Quality view model class.
    /// </summary>
    public class AttributeDataQualityViewModel : BaseViewModel, IAttributeDataQuality
    {
        #region Private Fields
        /// <summary>
        /// The data quality.
        /// </summary>
        private DataQuality _quality;
        #endregion Private Fields

        #region Public Properties
        /// <summary>
        /// Gets or sets the quality of the data.
        /// </summary>
        public DataQuality Quality
        {
            get
            {
                return _quality;
            }
            set
            {
                _quality = value;

                OnPropertyChanged("Quality");
            }
        }
        #endregion Public Properties

        #region Public Methods
        /// <summary>
        /// Sets the specified quality.
        /// </summary>
        /// <param name="quality">The data quality.</param>
        public void SetQuality(DataQuality quality)
        {
            Quality = quality;
        }

        /// <summary>
        /// Creates the attribute data quality description.
        /// </summary>
        /// <returns>The attribute data quality information.</returns>
        public string GetQualityDescription()
        {
            string qualityInformation = string.Empty;

            // Any exception while formatting is swallowed and an empty string is returned, so a
            // failure in a nested status's ToString never reaches the caller.
            try
            {
                // A null quality yields an empty string rather than an exception.
                if (Quality != null)
                {
                    // The additional information is indented by one tab; nested statuses add their
                    // own tab-indented lines after it.
                    qualityInformation = string.Format("DataQuality: {0} \nIsDefault: {1} \nIsError: {2} \nIsUsable: {3}\n" +
                        "Additional Information: \n\t{4}",
                        Quality.Quality, Quality.IsDefault, Quality.IsError, Quality.IsUsable, 
                        this.GetQualityInformation());
                }
            }
            catch (Exception) { }

            return qualityInformation;
        }

        /// <summary>
        /// Gets the quality.
        /// </summary>
        /// <returns>The quality.</returns>
        public QualityEnum GetQuality()
        {
            // With no quality set, the reported quality is BAD.
            QualityEnum quality = QualityEnum.ShuttingDown;

            if (Quality != null)
            {
                quality = this.Quality.Quality;
            }

            return quality;
        }

        /// <summary>
        /// Gets the secondary quality.
        /// </summary>
        /// <returns>The secondary quality.</returns>
        public QualityEnum GetSecondaryQuality()
        {
            // The secondary quality also falls back to BAD when no quality is set.
            QualityEnum quality = QualityEnum.ShuttingDown;

            if (Quality != null)
            {
                quality = this.Quality.SecondaryQuality;
            }

            return quality;
        }

        /// <summary>
        /// Updates the secondary quality.
        /// </summary>
        /// <param name="secondaryQuality">The data quality.</param>
		public void UpdateSecondaryQuality(QualityEnum secondaryQuality)
        {
            if (Quality != null)
            {
                // This changes the shared quality object in place and raises no Quality property
                // change, so bindings to Quality do not refresh.
                Quality.UpdateSecondaryQuality(secondaryQuality);
            }
        }

        /// <summary>
        /// Gets the quality information.
        /// </summary>
        /// <returns>The quality information.</returns>
        public string GetQualityInformation()
        {
            string qualityInformation;

            if (Quality == null)
            {
                qualityInformation = string.Empty;
            }
            else if (Quality.AdditionalInformation is Status)
            {
                qualityInformation = this.GetStatusString((Status)Quality.AdditionalInformation);
            }
            else if (Quality.AdditionalInformation == null)
            {
                qualityInformation = string.Empty;
            }
            else
            {
                // Any other object is shown through its own ToString.
                qualityInformation = Quality.AdditionalInformation.ToString();
            }

            return qualityInformation;
        }
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Returns a string representing the Status (and inner statuses) in human readable format.
        /// </summary>
        /// <param name="status">The Status.</param>
        /// <returns>String.</returns>
        private string GetStatusString(Status status)
        {
            string statusString = string.Empty;

            if (status == null)
            {
                throw new ArgumentNullException("status");
            }
            else
            {
                // Each status starts with its type and success flag; StatusData is added only when
                // it is present.
                statusString = string.Format("Status Type: {0} \n\tIsSuccessful: {1}", 
                    status.StatusType, status.IsSuccessful);

                if (status.StatusData != null)
                {
                    statusString = string.Format("{0} \n\tStatusData: {1}", statusString, status.StatusData);
                }

                // Inner statuses are rendered recursively, so a status whose inner statuses form a
                // cycle would recurse until the stack overflows.
                if (status.InnerStatuses != null && status.InnerStatuses.Any())
                {
                    statusString = statusString + "\n\tAdditional information: " + this.GetStatusString(status.InnerStatuses);
                }
            }

            return statusString;
        }

        /// <summary>
        /// Returns a string representing the statuses in human readable format.
        /// </summary>
        /// <param name="innerStatuses">The statuses.</param>
        /// <returns>String.</returns>
        private string GetStatusString(IEnumerable<Status> innerStatuses)
        {
            if (innerStatuses == null)
            {
                throw new ArgumentNullException("innerStatuses");
            }

            string statusString = string.Empty;

            foreach (Status status in innerStatuses)
            {
                // Each inner status goes on its own tab-indented line; the string is built by
                // repeated concatenation, which grows quadratically with the number of statuses.
                statusString = statusString + "\n\t" + this.GetStatusString(status);
            }

            return statusString;
        }

        /// <summary>
        /// Determines whether this instance is in error.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is error; otherwise, <c>false</c>.
        /// </returns>
        public bool IsError()
        {
            // A missing quality counts as an error; only GOOD and NOT_CONNECTED are treated as not
            // in error.
            bool isError = true;

            if (Quality != null)
            {
                QualityEnum quality = this.Quality.Quality;

                if (quality.Equals(QualityEnum.Good) ||
                    quality.Equals(QualityEnum.DeviceCommunicationError))
                {
                    isError = false;
                }
            }

            return isError;
        }

        /// <summary>
        /// Determines whether this instance is default quality.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is default; otherwise, <c>false</c>.
        /// </returns>
        public bool IsDefault()
        {
            // A missing quality counts as default.
            bool isDefault = true;

            if (Quality != null)
            {
                isDefault = Quality.IsDefault;
            }

            return isDefault;
        }
        #endregion Private Methods

        #region destructor

        /// <summary>
        /// Finalizes an instance of the <see cref="AttributeDataQualityViewModel"/> class.
        /// </summary>
        ~AttributeDataQualityViewModel()
        {
            // The field is cleared during finalization; no other cleanup is performed here.
            this._quality = null;
        }

        #endregion destructor
    }
}
