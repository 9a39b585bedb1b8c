extern alias ConfigurationCommon;

// The requests the GPE request handler creates are the configuration engine's request contracts (135), as the
// online data source (037) routes them. Their base interface shares its global name IRequestContext
// with 037's own request context, so the contracts are reached through an extern alias.

// A request with its operation and call context.
global using OperationRequest = ConfigurationCommon::IRequestContext;

// A request sent to the device: its name (the request id), comms request, references and description.
global using AsyncRefIdPair = ConfigurationCommon::IReferenceRequestSource;

// A request served locally: the variable's reference and its value.
global using DdRequest = ConfigurationCommon::IValueSource;
