namespace Velledex.CCS.Client.Interfaces.Data
{
    /// <summary>
    /// Various Client API status enumerations
    /// </summary>
    public enum ClientStatus
    {
        /// <summary>
        /// Indicates success.
        /// </summary>
        Success,

        /// <summary>
        /// Attribute read failed
        /// </summary>
        AttributeReadFailed,

        /// <summary>
        /// Failed to browse the children of a particular node
        /// </summary>
        BrowseChildrenFailed,

        /// <summary>
        /// Node is not the expected type
        /// </summary>
        IncorrectNodeType,

        /// <summary>
        /// Something went wrong with an asynchronous attribute write
        /// </summary>
        AttributeWriteFailed,

        /// <summary>
        /// Attempt to read a set of attributes yielded the
        /// wrong number of results
        /// </summary>
        IncorrectNumberOfReadResults,

        /// <summary>
        /// Failed to enter edit mode
        /// </summary>
        EnterEditModeFailed,

        /// <summary>
        /// Failed to exit edit mode
        /// </summary>
        ExitEditModeFailed,

        /// <summary>
        /// Failed to abort edit mode
        /// </summary>
        AbortEditModeFailed,

        /// <summary>
        /// Failed to subscribe to a UID
        /// </summary>
        SubscribeFailed,

        /// <summary>
        /// Failed to unsubscribe to a UID
        /// </summary>
        UnsubscribeFailed,

        /// <summary>
        /// Attempt to publish value to client  failed
        /// </summary>
        PublishFailed,

        /// <summary>
        /// Failed to deserialize UID and state XML
        /// </summary>
        DeserializeFailed,

        /// <summary>
        /// Failed to create a UID item
        /// </summary>
        CreateUidItemsFailed,

        /// <summary>
        /// Failed to create a UID
        /// </summary>
        CreateUidsFailed,

        /// <summary>
        /// Failed to get children items of a collection
        /// </summary>
        GetItemsFailed,

        /// <summary>
        /// Failed to create functional group Alias
        /// </summary>
        CreateFunctionalGroupAliasFailed,

        /// <summary>
        /// Failed to init lock before unsubscribe complete
        /// </summary>
        InitLockFailed,

        /// <summary>
        /// Failed to exit lock on deserialization complete
        /// </summary>
        ExitLockFailed,

        /// <summary>
        /// Xml node is not of INTEGER type.
        /// </summary>
        InvalidUidXmlIntegerInformation,

        /// <summary>
        /// Xml node is not of UNSIGNED INTEGER type.
        /// </summary>
        InvalidUidXmlUnsignedIntegerInformation,

        /// <summary>
        /// Xml node is not of BOOLEAN type.
        /// </summary>
        InvalidUidXmlBooleanInformation,

        /// <summary>
        /// Xml node is not of ENUMERATED type.
        /// </summary>
        InvalidUidXmlEnumeratedInformation,

        /// <summary>
        /// Xml node is missing node value.
        /// </summary>
        InvalidUidXmlElementValueInformation,

        /// <summary>
        /// Xml contains a newly defined UID model, which the
        /// client doesn't understand. This may mean that the
        /// client code needs to be updated.
        /// </summary>
        UndefinedUidModelEncountered,

        /// <summary>
        /// Xml is missing required information
        /// </summary>
        InvalidUidXmlInformation,

        /// <summary>
        /// The Status element in the Xml is invalid.
        /// </summary>
        InvalidUidXmlStatusInformation,

        /// <summary>
        /// Failed to deserialize Status element in XML.
        /// </summary>
        StatusDeserializerFailed,

        /// <summary>
        /// Failed to get content from Content Server.
        /// </summary>
        GetContentFailed,

        /// <summary>
        /// Failed to create link to certain object.
        /// </summary>
        CreateLinkFailed,

        /// <summary>
        /// Invalid IDataSerializationService passed into the context
        /// associated with the UID data serializer.
        /// </summary>
        InvalidObjectFromIDataSerializationService,

        /// <summary>
        /// To catch unexpected exceptions in IDataSerializationService
        /// </summary>
        DataSerializationServiceFailed,

        /// <summary>
        /// Failed to get parameters marked as "Write as one"
        /// </summary>
        GetAllWriteAsOneParametersFailed,

        /// <summary>
        /// Failed to invoke action
        /// </summary>
        InvokeActionFailed,

        /// <summary>
        /// Failed to abort action
        /// </summary>
        AbortActionFailed,

        /// <summary>
        /// Failed to get action node
        /// </summary>
        GetActionFailed,

        /// <summary>
        /// There was some sort of unhandled exception requiring the
        /// object factory to perform an overridden call.
        ///
        /// Could indicate an attempt to map null to an new
        /// enum value. For example, if server may return a value of
        /// 0xF0F0F0 for our enumeration, and that new information is
        /// not handled by the client's object factory routines.
        /// </summary>
        FactoryCallException,


        /// <summary>
        /// Any other (unknown) failure
        /// </summary>
        Unknown,

        /// <summary>
        /// Invalid Node ID
        /// </summary>
        InvalidNodeId,

        /// <summary>
        /// The opcua read result was not good or the response was bad
        /// </summary>
        InvalidReadResult,

        /// <summary>
        /// The OPCUA Browse request response did not indicate success.
        /// </summary>
        InvalidBrowseResult,

        /// <summary>
        /// The server did not respond to our request to get
        /// a list of Actions.
        /// </summary>
        GetActionListFailed,

        /// <summary>
        /// If the CCS enum didn't provide an associated generic object
        /// </summary>
        ErrorGettingListOfObjectsAsResultList,

        /// <summary>
        /// Indicates when the value associated with a parameter
        /// is unable to be retrieved.
        /// </summary>
        ErrorGettingParameterValue,

        /// <summary>
        /// General error for when the client is not able to locate the node
        /// </summary>
        UnableToGetNode,

        /// <summary>
        /// Indicates when the relative path parameter is not valid
        /// </summary>
        RelativePathNotValid,

        /// <summary>
        /// If the CCS enum wasn't able to provide an associated generic object
        /// </summary>
        ErrorGettingObjectAsSingleResult,

        /// <summary>
        /// Failed on GetAllParameters
        /// </summary>
        ErrorGettingAllParameters,

        /// <summary>
        /// Failed on GetParameters
        /// </summary>
        ErrorGettingParameters,

        /// <summary>
        /// Indicates failure to register response to unsolicited message from server
        /// </summary>
        ErrorRegisteringUnsolicitedUiCallback,

        /// <summary>
        /// Indicates an exception occurred while registering the response to unsolicited messages
        /// </summary>
        ExceptionWhileRegisteringUnsolicitedUiCallback,

        /// <summary>
        /// Indicates the action's associated parameter could not be found by the client
        /// </summary>
        NoParameterAssociatedWithAction,

        /// <summary>
        /// Indicates the action's parameter could not be bound to by the client
        /// </summary>
        ErrorCreatingParameterAssociatedWithAction,

        /// <summary>
        /// Client's request for modified variable list failed at the beginning.
        /// </summary>
        ModifiedVariableListFailed,

        /// <summary>
        /// Client's request for modified variable failed at the beginning.
        /// </summary>
        ModifiedVariableFailed,

        /// <summary>
        /// The XML for getting LegendLabel is invalid
        /// </summary>
        ErrorGettingLegendLabel,

        /// <summary>
        /// The XML for getting LegendHelp is invalid
        /// </summary>
        ErrorGettingLegendHelp,

        /// <summary>
        /// Unable to retrieve XML from bookmark
        /// </summary>
        UnableToRetrieveXmlFromBookmark,

        /// <summary>
        /// Unable to create UID model from bookmark
        /// </summary>
        CreateUidBaseFromBookmarkFailed,

        /// <summary>
        /// Exception when trying to retrieve NodeId from bookmark
        /// </summary>
        ExceptionRetrievingNodeIdFromBookmark,

        /// <summary>
        /// Error sending a request to the server.
        /// </summary>
        ErrorSendingRequest,

        /// <summary>
        /// Unable to create a parameter value pair (UID and VALUE pair)
        /// </summary>
        UnableToCreateParameterValuePair,

        /// <summary>
        /// Error getting parameters from the serve when sending a UID Write As One request.
        /// </summary>
        ErrorGettingParametersFromUidWriteAsOne,

        /// <summary>
        /// Indicates the UID write as one request did not return the expected parameter as part of its results.
        /// </summary>
        UnableToGetParameterFromUidWriteAsOne,

        /// <summary>
        /// Indicates the action node was not gettable by the client
        /// </summary>
        UnableToGetActionNode,

        /// <summary>
        /// Indicates the DdTemplate node was not gettable by the client
        /// </summary>
        UnableToGetDdTemplateNode,

        /// <summary>
        /// failed to enter directaccess
        /// </summary>
        EnterDirectAccessFailed,

        /// <summary>
        /// failed to exit directaccess
        /// </summary>
        ExitDirectAccessFailed,

        /// <summary>
        /// failed to transfer directaccess
        /// </summary>
        TransferDirectAccessFailed,

        /// <summary>
        /// No relations parameters found
        /// </summary>
        UnableToGetRelationsParameter,

        /// <summary>
        /// Failed to get relation parameters
        /// </summary>
        GetAllRelationsParametersFailed,

        /// <summary>
        /// Indicates the publish state was bad
        /// </summary>
        BadPublishState,

        /// <summary>
        /// Failed to apply DD Template
        /// </summary>
        ApplyDdTemplateFailed,

        /// <summary>
        /// Failed to get full browse path for a node
        /// </summary>
        GetBrowsePathFailure,

        /// <summary>
        /// Indicates the model is not a sub UID
        /// </summary>
        ModelIsNotASubUid,

        /// <summary>
        /// Failed to pause polling
        /// </summary>
        PausePollingFailed,

        /// <summary>
        /// Failed to resume polling
        /// </summary>
        ResumePollingFailed,

        /// <summary>
        /// ScanDevice request failed
        /// </summary>
        ScanDeviceFailed,

        /// <summary>
        /// GetScanDeviceProgress request failed
        /// </summary>
        GetScanDeviceProgressFailed,

        /// <summary>
        /// Transfer request failed at some point
        /// </summary>
        TransferFailed,

        /// <summary>
        /// Error sending a raw request to the server
        /// </summary>
        ErrorSendingRawRequest,

        /// <summary>
        /// Aborting an action failed
        /// </summary>
        AbortActionError,

        /// <summary>
        /// Invoking an action or relaying its requests failed
        /// </summary>
        ActionError,

        /// <summary>
        /// The value shown instead of a value that could not be read
        /// </summary>
        AlternateErrorUserInterfaceValue,

        /// <summary>
        /// A list attribute of a UID element could not be read
        /// </summary>
        AttributeListNotAccessible,

        /// <summary>
        /// A single attribute of a waveform could not be read
        /// </summary>
        AttributeNotAccessed,

        /// <summary>
        /// An attribute of a UID element could not be read
        /// </summary>
        AttributeNotAccessible,

        /// <summary>
        /// A browse path names no node of the data model
        /// </summary>
        BrowsePathNotInDataModel,

        /// <summary>
        /// An input value handed to the client is not valid
        /// </summary>
        ClientInvalidInputParameterValue,

        /// <summary>
        /// A value expected as a list could not be converted
        /// </summary>
        DataCouldNotBeConvertedToSingleResult,

        /// <summary>
        /// Data read from the server could not be interpreted
        /// </summary>
        DataInterpretationFailed,

        /// <summary>
        /// Getting an element from a UID record failed
        /// </summary>
        DependencyFailed,

        /// <summary>
        /// The data serialization service returned no value
        /// </summary>
        DeserializeNull,

        /// <summary>
        /// A subscription could not be found or read
        /// </summary>
        ErrorGettingSubscription,

        /// <summary>
        /// A relation of the model is not consistent
        /// </summary>
        ErrorInModel,

        /// <summary>
        /// A relations parameter could not be read
        /// </summary>
        ErrorInRelationsParameter,

        /// <summary>
        /// Setting a value failed
        /// </summary>
        ErrorTryingToSet,

        /// <summary>
        /// No device answers for the view
        /// </summary>
        FailNoDevice,

        /// <summary>
        /// The post-edit action list could not be read
        /// </summary>
        FailedGetPostEditActionList,

        /// <summary>
        /// A write-as-one parameter could not be read
        /// </summary>
        FailedGetWriteAsOneParameter,

        /// <summary>
        /// UID XML could not be turned into a record
        /// </summary>
        FailedToCreateBaseTItem,

        /// <summary>
        /// A result could not be created from a failed conversion
        /// </summary>
        FailedToCreateResultClassInstance,

        /// <summary>
        /// A model could not be created
        /// </summary>
        FailedToGetModel,

        /// <summary>
        /// The relative browse path of a node could not be read
        /// </summary>
        FailedToGetRelativeBrowsePath,

        /// <summary>
        /// A parameter could not be read by its reference identifier
        /// </summary>
        FailedToReadParameterFromRefId,

        /// <summary>
        /// A bookmark could not be resolved to a model
        /// </summary>
        FailedToResolveBookmark,

        /// <summary>
        /// A read or browse answered with a failure status
        /// </summary>
        Failure,

        /// <summary>
        /// A reference could not be converted to a model object
        /// </summary>
        FailureToConvertReferenceToObject,

        /// <summary>
        /// The model does not support the requested interface
        /// </summary>
        InterfaceNotSupported,

        /// <summary>
        /// The server sent data of an unexpected kind
        /// </summary>
        InvalidDataReceivedFromServer,

        /// <summary>
        /// The parameters of a call are not valid
        /// </summary>
        InvalidParameters,

        /// <summary>
        /// A publish carried an object of an unexpected type
        /// </summary>
        InvalidPublishObjectType,

        /// <summary>
        /// A single value of a UID element is not available
        /// </summary>
        ItemIsNotAvailable,

        /// <summary>
        /// A list of a UID element is not available
        /// </summary>
        ListIsNotAvailable,

        /// <summary>
        /// A read returned no value
        /// </summary>
        MissingValueResult,

        /// <summary>
        /// No data was received for a waveform list
        /// </summary>
        NoDataReceived,

        /// <summary>
        /// The action is not bound to a parameter
        /// </summary>
        NotParameterAction,

        /// <summary>
        /// A parameter model could not be created
        /// </summary>
        ParameterCreationFailed,

        /// <summary>
        /// The UID XML could not be parsed
        /// </summary>
        ParseFailed,

        /// <summary>
        /// The value at a browse path could not be read
        /// </summary>
        ReadBrowsePathValueFailed,

        /// <summary>
        /// The referenced item does not support this view
        /// </summary>
        ReferencedConfigurableItemDoesNotSupportView,

        /// <summary>
        /// A converted value is not of the requested type
        /// </summary>
        ResultTypeInvalid,

        /// <summary>
        /// An attribute of a UID could not be accessed
        /// </summary>
        UidAttributeAccessError,

        /// <summary>
        /// A UID object could not be created from its record
        /// </summary>
        UidBaseInstantiationFailed,

        /// <summary>
        /// A top-level functional group could not be created
        /// </summary>
        UnableToCreateTopLevelFunctionalGroup,

        /// <summary>
        /// An item of an XML collection could not be parsed
        /// </summary>
        UnableToParseXmlCollectionItem,

        /// <summary>
        /// A published value could not be read
        /// </summary>
        UnableToReadPublishedValue,

        /// <summary>
        /// A value could not be read from XML
        /// </summary>
        UnableToReadXmlValue,

        /// <summary>
        /// The model has not been initialized
        /// </summary>
        Uninitialized,

        /// <summary>
        /// A write-as-one group is not valid
        /// </summary>
        WriteAsOneInvalid,

        /// <summary>
        /// A parameter of a write-as-one group is not valid
        /// </summary>
        WriteAsOneParameterInvalid,

    }
}
