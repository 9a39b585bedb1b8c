namespace Velledex.CCS.Communication.Hsi.FDICommServer.Fdi
{
	/// <summary>
	/// Service error codes for General Communication services
	/// </summary>
	public enum GenericCommunicationErrorCode
	{
		/// <summary>
		/// Generic failures have no explicit values, so they count up from zero. Inserting or
		/// reordering members changes every later value.
		/// </summary>
		CommServerNotConnected,
		SendAsyncUnexplainedException,

		/// <summary>
		/// These codes cover a response that arrived but whose output arguments, data or codes
		/// could not be used.
		/// </summary>
		InvalidResponseOutPutParameters,
		InvalidResponseData,
		InvalidResponseCode,
		InvalidServiceErrorInResponse,
		InvalidDeviceIdentifier,
		OpcUaClientWrapperNotInitialized,

		/// <summary>
		/// These codes cover the transfer method call itself: it was not made, the method was not
		/// found, or the call failed.
		/// </summary>
		TransferCallNotPerformed,
		TransferMethodNotFound,
		FailedTransferCall,

		// Other spellings of the members above.
		otherError = SendAsyncUnexplainedException
	}

	/// <summary>
	/// Service error codes for Initialize Service.
	/// </summary>
	public enum InitializeServiceErrorCode
	{
		/// <summary>
		/// Zero means success and negative values mean failure. This is the same convention as the
		/// other service enums.
		/// </summary>
		Success = 0,
		Failed = -1
	}

	/// <summary>
	/// Service error codes for Reset Service.
	/// </summary>
	public enum ResetServiceErrorCode
	{
		Success = 0,
		Failed = -1
	}


	/// <summary>
	/// Service error codes for Scan Service.
	/// </summary>
	public enum ScanServiceErrorCode
	{
		Success = 0,
		/// <summary>
		/// This is the only positive code. It is not an error, but callers that test for "less than
		/// zero" will treat it as success.
		/// </summary>
		ScanAgain = 1,
		NotInitialized = -1,
		NotConnectedToNetwork = -2,
		NoDeviceFound = -3,
		Aborted = -4,
		ServiceCommInitializationFailed = -5,

		// Other spellings of the members above.
		None = Success,
		noError = Success,
		DeviceOperationInProgress = ScanAgain,
		ScanServiceNotInitialized = NotInitialized,
		OperationAborted = Aborted
	}

	/// <summary>
	/// Service error codes for Scan Service.
	/// </summary>
	public enum ResetScanServiceErrorCode
	{
		Success = 0,
		NotInitialized = -1,
		NotConnected = -2
	}


	/// <summary>
	/// Service error codes for Connect Service.
	/// </summary>
	public enum ConnectServiceErrorCode
	{
		Success = 0,
		FailedCancelled = -1,
		CallFailed = -2,
		FailedDeviceNotFound = -3,
		FailedInvalidAddress = -4,
		FailedInvalidDeviceIdentification = -5,
		// This error is because of a programming error
		FailedInvalidLinkIdArg = -6,
		FailedInvalidOrdNumberArg = -7
	}

	/// <summary>
	/// Service error codes for Disconnect Service.
	/// </summary>
	public enum DisconnectServiceErrorCode
	{
		Success = 0,
		NoExistingComm	= -1,
		InvalidCommRelId = -2
	}


	/// <summary>
	/// Transfer Service status
	/// </summary>
	public enum TransferServiceErrorCode
	{
		Success = 0,
		CancelledbyCaller = -1,
		FailedUnknownServiceId = -2,
		NoExistingComRelation = -3,
		InvalidCommRelId = -4,
		InvalidSendDataContent = -5,
		InvalidReceiveDataContent = -6,
		ParameterCheck = -7,
		ExceedParameterLimit = -8,
		WrongModeForRequest = -9,
		WriteProhibitedByLock = -10,
		DataNeverWritable = -11,
		DuplicateBlockTag = -12,

		// This error is because of a programming error
		InvalidIndexSubIndexArg	= -13
	}

	/// <summary>
	/// Service error codes for SetAddress Service.
	/// </summary>
	public enum SetAddressServiceErrorCode
	{
		Success = 0,
		FailedCancelled = -1,
		CallFailed = -2,
		FailedNotInitialized = -3,
		FailedNotConnected = -4,
		FailedNoDeviceFound = -5,
		FailedDuplicateAddress = -6,
		FailedNewAddressNotAccepted = -7,
		FailedInvalidOldAddress = -8,
		FailedInvalidNewAddress = -9,
		/// <summary>
		/// The trailing comma is allowed in C# enums.
		/// </summary>
		FailedDeviceConnected = -10,
	}
}
