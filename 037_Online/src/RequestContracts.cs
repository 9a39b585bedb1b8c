extern alias ConfigurationCommon;

// The requests this data source routes are the configuration engine's request contracts (135). Their
// base interface shares its global name IRequestContext with this assembly's own request context (the
// pending-read bookkeeping of RequestManager), so the contracts are reached through an extern alias.

// A request with its operation and call context, as the write handler creates it.
global using OperationRequest = ConfigurationCommon::IRequestContext;

// A request sent to the device: its name (the request id), comms request, references and description.
global using AsyncRefIdPair = ConfigurationCommon::IReferenceRequestSource;

// A request served locally: the variable's reference and the value to write.
global using DdRequest = ConfigurationCommon::IValueSource;
