using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Velledex.CCS.Common.Data.ValueData;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.DeviceUI.UidRenderer.Common.Interfaces;
using Velledex.DeviceUI.UidRenderer.Common.RendererLogEntry;
using Velledex.DeviceUI.UidRenderer.Interfaces;
using Velledex.Utilities.Common.Interfaces;

namespace Velledex.DeviceUI.UidRenderer.Common.ViewModels
{
	/// <summary>
	/// Implements a view model for a attributes that extend ValueAttribute class.
	/// </summary>
	public class ValueAttributeViewModel : OverruleDataAttributeViewModel, IValueAttributeViewModel
	{
		private bool m_NotifyModificationRequired;
		private readonly IModificationFromUiFlagService m_valueModificationFlagService;
		/// <summary>
		/// Value Attributes quality. 
		/// </summary>
		private IAttributeDataQuality m_DataQuality;

		/// <summary>
		/// Value Attributes quality. 
		/// </summary>
		public IAttributeDataQuality DataQuality
		{
			get => m_DataQuality;
			set => RaiseAndSetIfChanged(ref m_DataQuality, value, "DataQuality");
		}

		private bool m_IsWriteOnly;

		/// <summary>
		/// Flag to indicate if the attribute has write only access.
		/// </summary>
		public bool IsWriteOnly
		{
			get => m_IsWriteOnly;
			set => m_IsWriteOnly = value;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="aggregateVm">the aggregate attribute where the attribute instance belongs</param>
		/// <param name="logger">Logger service instance.</param>
		/// <param name="eventAggregator">Event aggregator service instance.</param>
		public ValueAttributeViewModel(AggregateAttributeViewModel aggregateVm,
									   IModificationFromUiFlagService valueModificationFlagService,
									   ILogger logger,
									   IEventAggregator eventAggregator)
									   : base("Value", aggregateVm, logger, eventAggregator)
		{
			CachedIsDataOverruled = false;
			DataQuality = new AttributeDataQualityViewModel();
			m_NotifyModificationRequired = false;
			IsWriteOnly = false;
			m_valueModificationFlagService = valueModificationFlagService;
		}

		/// <summary>
		/// Method that will be called when data is updated by the UI Subscription service.
		/// <param name="dataValue">The data value for the attribute retrieved from the server.</param>
		/// </summary>
		protected override void NotifyDataUpdated(object dataValue)
		{
			// Parse and update the data fields with values for Quality, Data

			// Ensure that the data has the expected type.
			ExtractData(dataValue);
		}

		/// <summary>
		/// Async method to retrieve data from aggregate.  
		/// </summary>
		/// <param name="bRefresh">input. force refresh</param>
		/// <returns>Status and attribute data</returns>
		public override async Task<Tuple<bool, object>> GetDataAsync(bool bRefresh)
		{
			// Asks the aggregate for this attribute's value by name; bRefresh is passed through
			// unchanged.
			Tuple<Status, object> result = await AggregateVm.GetDataAsync(Name, bRefresh);

			//Check if value has changed, in that case, notify the change for updating the UI
			bool hasChanges = false;
			if(Data != null && result.Item2 is Value)
			{
				Value fetchedValue = (Value)result.Item2;
				hasChanges = !Data.Equals(fetchedValue.Data);
			}

			// Non-short-circuit OR: an update is applied when no UI edit is in progress, or when
			// the server value differs from the current Data even during an edit. hasChanges stays
			// false when Data is null or the result is not a Value.
			if (!m_valueModificationFlagService.IsBeingModified() | hasChanges)
			{
				NotifyDataUpdated(result.Item2);
			}
			else
			{
				Logger.Log(new ParameterLogEntry($"{this.GetType().Name}: Ignoring Data PropertyChanged notification. Value is being modified from the UI.", TraceEventType.Information));
			}
			// The Status from the aggregate is reduced to its success flag, whether or not the
			// update was applied.
			return new Tuple<bool, object>(result.Item1.IsSuccessful, result.Item2);
		}

		/// <summary>
		/// Method to extract the data fields from the object instance passed as parameter. This method is in charge of validating that the object is valid.
		/// <param name="dataValue">The data value for the attribute retrieved from the server.</param>
		/// </summary>
		protected override void ExtractData(object dataValue)
		{
			object extractedData = new object();
			// Reset before each extraction so a WriteOnlyNoDefault status seen on an earlier
			// update does not carry over; IsWriteOnly is not reset and stays set once a WriteOnly
			// status has been seen.
			m_NotifyModificationRequired = false;
			try
			{
				Value data = dataValue as Value;

				if (data == null)
				{
					// Anything that is not a Value is stored as it came, null included, and the
					// error state is left untouched.
					extractedData = dataValue;
				}
				else
				{
					extractedData = data.Data;

					// The quality's additional information is checked as both DataQuality and
					// Status, so either shape can set the write-only flags before the quality is
					// applied.
					if (data.Quality.AdditionalInformation is DataQuality dataQuality)
					{
						ProcessDataQualityStatusInfo(dataQuality);
					}

					Status status = data.Quality.AdditionalInformation as Status;
					if (status != null)
					{
						ProcessStatus(status);
					}

					DataQuality.SetQuality(data.Quality);

					// Write-only handling applies when this update reports WriteOnlyNoDefault or
					// the attribute was marked write-only earlier.
					if (m_NotifyModificationRequired || IsWriteOnly)
					{
						// A WriteOnlyNoDefault attribute that is not write-only, or a write-only
						// one with Good quality, is never shown as an error.
						if (!IsWriteOnly || DataQuality.GetQuality() == QualityEnum.Good)
						{
							SetIsError(false);
						}
						else
						{
							// The value of a write only attribute is not shown unless its quality is not available.
							if (DataQuality.GetQuality() != QualityEnum.NotAvailable)
							{
								// For example, a write-only value arriving with Bad quality is
								// replaced by null, while one with NotAvailable quality keeps the
								// received data.
								extractedData = null;
							}
							bool isError = DataQuality.IsError();
							SetIsError(isError);
						}
					}
					else
					{
						SetIsError(DataQuality.IsError());
					}
				}
			}
			catch (Exception exc)
			{
				// A failure while reading the quality marks the attribute as an error; Data still
				// receives whatever was extracted before the exception.
				SetIsError(true);
				AttributesFacadeLogEntry errorSent = new AttributesFacadeLogEntry($"Exception encountered while extracting data of the {Name} attribute", new List<string>(), TraceEventType.Error);
				errorSent.ExtendedProperties.Add("Exception", exc);
				Logger.Log(errorSent);
			}

			Data = extractedData;
			// The cache is updated in step with Data on every extraction, including failed ones.
			CachedLastData = Data;
		}

		/// <summary>
		/// Method to process data quality instance to handle write only behavior changes from server
		/// </summary>
		/// <param name="dataQuality">Data quality instance for write only attribute</param>
		private void ProcessDataQualityStatusInfo(DataQuality dataQuality)
		{
			// perform additional processing on sub-status level quality info like write only DDAs quality info
			if (dataQuality.AdditionalInformation is DataQuality innerDataQuality)
			{
				// Nested qualities are walked recursively, so a status at any depth can set the
				// write-only flags.
				ProcessDataQualityStatusInfo(innerDataQuality);
			}

			Status status = dataQuality.AdditionalInformation as Status;
			if (status != null)
			{
				ProcessStatus(status);
			}
		}

		/// <summary>
		/// Method to process status to handle write only behavior changes from server
		/// </summary>
		/// <param name="status">Status instance for write only attribute DDA</param>
		private void ProcessStatus(Status status)
		{
			// perform additional processing on write only DDAs quality info.
			if (status == null)
			{
				return;
			}

			// A status whose StatusData is not a ConfigurationStatusCode gives null here and
			// matches neither check below.
			ConfigurationStatusCode? statusCode = status.StatusData as ConfigurationStatusCode?;
			if (statusCode == ConfigurationStatusCode.WriteOnlyNoDefault)
			{
				m_NotifyModificationRequired = true;
			}

			if (statusCode == ConfigurationStatusCode.WriteOnly)
			{
				IsWriteOnly = true;
			}
		}
	}
}
