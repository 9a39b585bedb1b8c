extern alias ConfigurationCommon;

// The request a command service creates for a method's read or send: 135's request contract, whose
// global name IRequestContext 037's own request context also has, so it is reached through an alias.
global using OperationRequest = ConfigurationCommon::IRequestContext;
