/*
 * Extends the SDK standard server with custom startup, session activation, method calls and user
 * authentication. At startup it registers this assembly's encodeable types and rewrites user token
 * policy ids. Once started, it hooks OnSessionManagerImpersonateUser, which checks user name
 * tokens against Windows accounts and checks certificates through the configured validator. That
 * handler stores its failure code in _LastfailedStatusCode, and ActivateSession reads and resets
 * it when the base activation throws, so the handler must run before that catch. Call sends
 * methods on objects known to the system event manager, such as alarm shelving, there first and
 * falls back to the base otherwise; ServerStop and OnServerStopping mark shutdown and detach the
 * handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.DirectoryServices.AccountManagement;
using System.IdentityModel.Selectors;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using Opc.Ua;
using Opc.Ua.Server;

namespace Opc.Ua.Server.UServer
{
    /// <summary>
    /// Implements a OPC DA UA Server.
    /// </summary>
    public class UAOPCServer : StandardServer
    {
        #region Members.
        /// <summary>
        /// The root resolver required for web service security
        /// </summary>
        SecurityTokenResolver _TokenResolver;

        /// <summary>
        /// The token Serializer required to serialize the SAML tokens.
        /// </summary>
        SecurityTokenSerializer _TokenSerializer;

        /// <summary>
        /// The validator for X509 certificates.
        /// </summary>
        System.IdentityModel.Selectors.X509CertificateValidator _CertificateValidator;

        /// <summary>
        /// The validator for client and user identity certificates.
        /// </summary>
        private Opc.Ua.CertificateValidator _UserCertificateValidator;
        /// <summary>
        /// ServerStop sets this flag to true, and OnServerStarted sets it back to false.
        /// </summary>
        public bool _ServerStooped = false;

        /// <summary>
        /// The node manager for the data access nodes.
        /// </summary>
        protected OPC.UA.UServer.DataAccessNodeManager _DataAccessNodeManager;

        /// <summary>
        /// This supplies the system context that Call uses. Call handles nothing itself while this
        /// manager or the system event manager is null.
        /// </summary>
        public OPC.UA.UServer.DataAccessNodeManager DataAccessNodeManager
        {
            get { return _DataAccessNodeManager; }
            set { _DataAccessNodeManager = value; }
        }

        /// <summary>
        /// The manager for the system events.
        /// </summary>
        protected OPC.UA.UServer.SystemEventManager _SystemEventManager;

        /// <summary>
        /// The property is read-only, so only this type or a derived one assigns
        /// _SystemEventManager.
        /// </summary>
        public OPC.UA.UServer.SystemEventManager SystemEventManager
        {
            get { return _SystemEventManager; }
        }

        /// <summary>
        /// This field carries the failure code from the impersonation handler to ActivateSession,
        /// and Good means no code is pending.
        /// </summary>
        protected StatusCode _LastfailedStatusCode = StatusCodes.Good;
        #endregion

        #region Constructor & Destructor

        /// <summary>
        /// Initializes the instance of the server.
        /// </summary>
        public UAOPCServer()
        {
        }

        #endregion

        #region Overridden Methods

        /// <summary>
        /// Initializes the server before it starts up.
        /// </summary>
        /// <remarks>
        /// This method is called before any startup processing occurs. The sub-class may change the
        /// startup sequence by modifying properties of the configuration or applying patches.
        /// </remarks>
        protected override void OnServerStarting(ApplicationConfiguration configuration)
        {
            Utils.Trace("The server is starting.");
            Console.WriteLine("The server is starting...");
            base.OnServerStarting(configuration);

            // Adds additional encodeable message types for serialization of extension objects.
            MessageContext.Factory.AddEncodeableTypes(Assembly.GetExecutingAssembly());

            // it is up to the application to decide how to validate user identity tokens.
            // this function creates validator for X509 identity tokens.
            CreateUserIdentityValidators(configuration); // For UserName and X509 certificates.
        }

        /// <summary>
        /// Called after the server has been started.
        /// </summary>
        /// <remarks>
        /// Sub-classes may change their processing by overriding this method. Any overriden method should
        /// call this base class implementation.
        /// </remarks>
        protected override void OnServerStarted(IServerInternal server)
        {
            base.OnServerStarted(server);
            Console.WriteLine("Server started...");
            // The flag is reset so that a restart after ServerStop reads as running.
            _ServerStooped = false;
            // The handler is attached on each start and removed in OnServerStopping. The two steps
            // must stay paired, or a restart would register the handler twice.
            server.SessionManager.ImpersonateUser += new ImpersonateEventHandler(OnSessionManagerImpersonateUser);
        }

        /// <summary>
        /// Activates the session and sends notfications.
        /// </summary>
        public override ResponseHeader ActivateSession(
            RequestHeader requestHeader,
            SignatureData clientSignature,
            SignedSoftwareCertificateCollection clientSoftwareCertificates,
            StringCollection localeIds,
            ExtensionObject userIdentityToken,
            SignatureData userTokenSignature,
            out byte[] serverNonce,
            out StatusCodeCollection results,
            out DiagnosticInfoCollection diagnosticInfos)
        {
            // The out parameters are assigned before the try, because the base call may throw
            // before it sets them.
            serverNonce = null;
            results = null;
            diagnosticInfos = null;

            ResponseHeader responseHeader = null;
            try
            {
                responseHeader = base.ActivateSession(requestHeader, clientSignature,
                clientSoftwareCertificates, localeIds, userIdentityToken,
               userTokenSignature, out serverNonce, out results,
                out diagnosticInfos);
            }
            catch (Exception ex)
            {
                // The header is always null here because the base call threw before returning, so
                // a new header is built that echoes the request handle.
                if (responseHeader == null)
                {
                    responseHeader = new ResponseHeader();
                    responseHeader.RequestHandle = requestHeader.RequestHandle;

                }

                // A failed client signature is recognised by the exception message text and
                // reported as BadSecurityChecksFailed.
                if (ex.Message == "BadApplicationSignatureInvalid")
                {
                    responseHeader.ServiceResult = Opc.Ua.StatusCodes.BadSecurityChecksFailed;
                }
                else if (_LastfailedStatusCode != StatusCodes.Good)
                {
                    // Otherwise the code left by the impersonation handler, for example
                    // BadUserAccessDenied, becomes the service result.
                    responseHeader.ServiceResult = _LastfailedStatusCode;
                    // results is non-null here only if the base call filled it before throwing.
                    if (results != null)
                    {
                        results.Add(responseHeader.ServiceResult);
                    }
                }
                else
                {
                    // Any other exception is mapped to a status code, with BadUnexpectedError as
                    // the default.
                    ServiceResult err = ServiceResult.Create(ex, new TranslationInfo(), StatusCodes.BadUnexpectedError);
                    responseHeader.ServiceResult = err.StatusCode;
                }
                // The code is cleared after every failed activation, so a stale code cannot leak
                // into a later one.
                _LastfailedStatusCode = StatusCodes.Good;
            }
            return (responseHeader);
        }
        #region Server Custom Shutdown Utilities
        //Custom Metohd to avoid direct impersonate shutdown.
        public void ServerStop()
        {
            // Only the stopping steps below run, and the flag is set after them.
            OnServerStopping();
            _ServerStooped = true;//Mark as Server shutdown sequence initiated.
        }
        #endregion

        /// <summary>
        /// Sets the shutdown status of the server and detaches the impersonation handler before stopping.
        /// </summary>
        protected override void OnServerStopping()
        {
            Console.WriteLine("The Server is stopping.");
            try
            {
                // The reason and the 10-second countdown are set before the state switches to
                // Shutdown, so the published status carries them.
                ServerInternal.Status.Value.ShutdownReason = new LocalizedText("Server Shutdown by Administrator.");
                ServerInternal.Status.Value.SecondsTillShutdown = 10;
                ServerInternal.CurrentState = ServerInternal.Status.Value.State;
                SetServerState(ServerState.Shutdown);
                // Removing with a new delegate instance works because delegates compare by target
                // and method.
                ServerInternal.SessionManager.ImpersonateUser -= new ImpersonateEventHandler(OnSessionManagerImpersonateUser);
                base.OnServerStopping();
            }
            catch (Exception ex)
            {
                // Failures are only traced and not rethrown, so ServerStop still sets its flag.
                Utils.Trace("Exception while stopping the server" + ex.Message);
            }
        }
        #region IBaseOPCService Interface implementations
        private void Shutdown(object state)
        {
        }
        #endregion

        /// <summary>
        /// Creates the node managers for the server.
        /// </summary>
        /// <remarks>
        /// This method allows the sub-class create any additional node managers which it uses. The SDK
        /// always creates a CoreNodeManager which handles the built-in nodes defined by the specification.
        /// Any additional node managers are expected to handle application specific nodes.
        /// </remarks>
        protected override MasterNodeManager CreateMasterNodeManager(IServerInternal server, ApplicationConfiguration configuration)
        {
            // The list stays empty, so no application-specific node managers are added here.
            List<INodeManager> nodeManagers = new List<INodeManager>();

            return new MasterNodeManager(server, configuration, null, nodeManagers.ToArray());
        }

        /// <summary>
        /// Handles a request to call a method on an object.
        /// </summary>
        public override ResponseHeader Call(RequestHeader requestHeader, CallMethodRequestCollection methodsToCall, out CallMethodResultCollection results, out DiagnosticInfoCollection diagnosticInfos)
        {
            // results stays null until a method is handled here, and that null selects the base
            // path below.
            results = null;
            diagnosticInfos = new DiagnosticInfoCollection();
            ResponseHeader resposeHeader = null;
            try
            {
                // process the request.
                // CALLN are not handled in the sample. Added for Server Conditions.. SystemEventManager are handelling these conditions.
                foreach (CallMethodRequest methodToCall in methodsToCall)
                {
                    // Each method is resolved and called under the server's Lock, one at a time.
                    lock (Lock)
                    {
                        // A fresh lookup dictionary is created for each method and shared by the
                        // handle lookup and the node validation.
                        IDictionary<NodeId, NodeState> CALLNPredefinedNodes = new NodeIdDictionary<NodeState>();
                        if (_SystemEventManager != null && DataAccessNodeManager != null)
                        {
                            // A null handle means the event manager does not know the object, so
                            // the method is left for the base.
                            NodeHandle CALLNHandle = _SystemEventManager.OpcGetManagerHandle(DataAccessNodeManager.SystemContext, methodToCall.ObjectId, CALLNPredefinedNodes);
                            if (CALLNHandle != null)
                            {
                                // The request is marked processed as soon as its object is
                                // recognised, even if no method is found afterwards.
                                methodToCall.Processed = true;
                                NodeState CALLNState = _SystemEventManager.OpcValidateNode(DataAccessNodeManager.SystemContext, CALLNHandle, CALLNPredefinedNodes);
                                if (CALLNState != null)
                                {
                                    // The method is looked up in a fixed order. First comes a
                                    // method child of the node, then a predefined method that the
                                    // node references through HasComponent. Last, for alarm
                                    // conditions, comes one of the three shelving methods matched
                                    // by method id.
                                    MethodState CALLNMethod = CALLNState.FindMethod(DataAccessNodeManager.SystemContext, methodToCall.MethodId);
                                    if (CALLNMethod == null)
                                    {
                                        if (CALLNState.ReferenceExists(ReferenceTypeIds.HasComponent, false, methodToCall.MethodId))
                                        {
                                            CALLNMethod = (MethodState)_SystemEventManager.FindPredefinedNode(methodToCall.MethodId, typeof(MethodState));
                                        }
                                        else
                                        {
                                            if (CALLNState is AlarmConditionState)
                                            {
                                                AlarmConditionState alrm = CALLNState as AlarmConditionState;

                                                if (methodToCall.MethodId == MethodIds.ShelvedStateMachineType_Unshelve)
                                                {
                                                    CALLNMethod = alrm.ShelvingState.Unshelve;
                                                }
                                                else if (methodToCall.MethodId == MethodIds.ShelvedStateMachineType_OneShotShelve)
                                                {
                                                    CALLNMethod = alrm.ShelvingState.OneShotShelve;
                                                }
                                                else if (methodToCall.MethodId == MethodIds.ShelvedStateMachineType_TimedShelve)
                                                {
                                                    CALLNMethod = alrm.ShelvingState.TimedShelve;
                                                }
                                            }
                                        }

                                    }
                                    if (CALLNMethod != null)
                                    {
                                        CallMethodResult result = new CallMethodResult();
                                        // The event manager fills result, which is added whether
                                        // or not the call succeeded.
                                        _SystemEventManager.Call(DataAccessNodeManager.SystemContext, methodToCall, CALLNMethod, result);
                                        if (results == null)
                                        {
                                            results = new CallMethodResultCollection();
                                        }
                                        results.Add(result);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                // An exception stops handling of the remaining methods, but the results already
                // added are kept.
                Utils.Trace("Call::Exception occured => " +ex.Message);
            }

            // The base path is used only when no method produced a result here. Its response is
            // forced to Good with empty diagnostics, whatever the per-method results are.
            if (results == null)
            {
                resposeHeader = base.Call(requestHeader, methodsToCall, out results, out diagnosticInfos);
                resposeHeader.ServiceResult = StatusCodes.Good;
                resposeHeader.ServiceDiagnostics = new DiagnosticInfo();
                resposeHeader.ServiceDiagnostics.InnerStatusCode = StatusCodes.Good;
                return resposeHeader;
            }
            // When any method was handled here, the base is not called. The out results hold only
            // the methods handled here, in request order.
            return CreateResponse(requestHeader, StatusCodes.Good);
        }

        public override ResponseHeader SetTriggering(RequestHeader requestHeader, uint subscriptionId, uint triggeringItemId, UInt32Collection linksToAdd, UInt32Collection linksToRemove, out StatusCodeCollection addResults, out DiagnosticInfoCollection addDiagnosticInfos, out StatusCodeCollection removeResults, out DiagnosticInfoCollection removeDiagnosticInfos)
        {
            ResponseHeader responseHeader = null;
            addResults = null; ;
            addDiagnosticInfos = null; ;
            removeResults = null; ;
            removeDiagnosticInfos = null;
            try
            {
                // The base response passes through unchanged, and only exceptions are converted.
                responseHeader = base.SetTriggering(requestHeader, subscriptionId, triggeringItemId, linksToAdd, linksToRemove, out addResults, out addDiagnosticInfos, out removeResults, out removeDiagnosticInfos);
                return responseHeader;
            }
            catch (Exception ex)
            {
                responseHeader = new ResponseHeader();
                responseHeader.RequestHandle = requestHeader.RequestHandle;

                // An exception becomes a header with a mapped status code instead of a fault, with
                // BadUnexpectedError as the default.
                ServiceResult err = ServiceResult.Create(ex, new TranslationInfo(), StatusCodes.BadUnexpectedError);
                responseHeader.ServiceResult = err.StatusCode;
            }
            return responseHeader;
        }
        /// <summary>
        /// Loads the non-configurable properties for the application.
        /// </summary>
        /// <remarks>
        /// These properties are exposed by the server but cannot be changed by administrators.
        /// </remarks>
        protected override ServerProperties LoadServerProperties()
        {
            ServerProperties properties = new ServerProperties();

            properties.ManufacturerName = "Ixtalio Technologies";
            properties.ProductName = "uOPCServer";
            properties.ProductUri = "http://ixtalio.example/UA/";
            // The version, build number and build date are read from the assembly.
            properties.SoftwareVersion = Utils.GetAssemblySoftwareVersion();
            properties.BuildNumber = Utils.GetAssemblyBuildNumber();
            properties.BuildDate = Utils.GetAssemblyTimestamp();

            return properties;
        }

        /// <summary>
        /// Called after the node managers have been started.
        /// </summary>
        /// <remarks>
        /// This method is called after any start logic defined by sub-classes.
        /// </remarks>
        /// <param name="server">The server.</param>
        protected override void OnNodeManagerStarted(IServerInternal server)
        {
            Console.WriteLine("The NodeManagers have started.");
            base.OnNodeManagerStarted(server);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Creates the objects used to validate passwords.
        /// </summary>
        private void CreateUserIdentityValidators(ApplicationConfiguration configuration)
        {
            // The validator is kept for VerifyCertificate, and if the configuration has none,
            // every certificate check fails with BadCertificateInvalid.
            _UserCertificateValidator = configuration.CertificateValidator;

            // check if using certificate validator is required.
            for (int ii = 0; ii < configuration.ServerConfiguration.UserTokenPolicies.Count; ii++)
            {
                // PolicyId is rewritten to the numeric token type as text, so a UserName policy
                // gets "1", a Certificate policy "2" and an Anonymous policy "0". Issued token
                // policies keep their configured id.
                UserTokenPolicy policy = configuration.ServerConfiguration.UserTokenPolicies[ii];
                if (policy.TokenType == UserTokenType.UserName)
                {
                    policy.PolicyId = ((int)UserTokenType.UserName).ToString();
                }
                if (policy.TokenType == UserTokenType.Certificate)
                {
                    policy.PolicyId = ((int)UserTokenType.Certificate).ToString();
                }
                if (policy.TokenType == UserTokenType.Anonymous)
                {
                    policy.PolicyId = ((int)UserTokenType.Anonymous).ToString();
                }

                // check if a user name validation lis specified in the user tokens.
                if (!String.IsNullOrEmpty(policy.PolicyId))
                {

                    // check for issued user token security policy.
                    if (policy.TokenType == UserTokenType.IssuedToken)
                    {
                        // This reads a configuration extension named by the policy id in the OPC
                        // UA namespace. When it is missing, the policy is only traced and stays in
                        // the list.
                        XmlQualifiedName qualifiedName = new System.Xml.XmlQualifiedName(policy.PolicyId, Namespaces.OpcUa);
                        CertificateIdentifier userToken = configuration.ParseExtension<CertificateIdentifier>(qualifiedName);
                        if (userToken == null)
                        {
                            Utils.Trace(Utils.TraceMasks.Error, "Could not load CertificateIdentifier for UserTokenPolicy {0}", policy.PolicyId);
                            continue;
                        }
                    }

                    // check for x509 user token security policy.
                    if (policy.TokenType == UserTokenType.Certificate)
                    {
                        // With the rewritten id, a certificate policy looks for an extension named
                        // "2".
                        XmlQualifiedName qualifiedName = new System.Xml.XmlQualifiedName(policy.PolicyId, Namespaces.OpcUa);
                        CertificateTrustList userToken = configuration.ParseExtension<CertificateTrustList>(qualifiedName);
                        if (userToken == null)
                        {
                            Utils.Trace(Utils.TraceMasks.Error, "Could not load CertificateTrustList for UserTokenPolicy {0}", policy.PolicyId);
                            continue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Called when a session impersonates the user.
        /// </summary>
        /// <param name="session">The session.</param>
        /// <param name="args">The args.</param>
        private void OnSessionManagerImpersonateUser(Session session, ImpersonateEventArgs args)
        {
            // Issued tokens are only traced here and then fall through to the client certificate
            // check at the end.
            if (args.NewIdentity is IssuedIdentityToken)
            {
                Utils.Trace("SAML Token Accepted: {0}", args.NewIdentity.PolicyId);
            }

            UserNameIdentityToken userNameToken = args.NewIdentity as UserNameIdentityToken;
            //Validate user name and a password if Username token is passed.
            if (userNameToken != null)
            {
                //if invalid password or username is given => error.
                if ((userNameToken.UserName == null && string.IsNullOrWhiteSpace(userNameToken.DecryptedPassword)))
                {
                    // Each rejection stores its code for ActivateSession and sets the same code as
                    // the validation error.
                    _LastfailedStatusCode = StatusCodes.BadIdentityTokenInvalid;
                    args.IdentityValidationError = new ServiceResult(StatusCodes.BadIdentityTokenInvalid);
                    return;
                }
                //password algorithm checking
                if (string.IsNullOrWhiteSpace(userNameToken.EncryptionAlgorithm))
                {
                    // A token with no encryption algorithm name, meaning its password was sent
                    // unencrypted, is refused.
                    _LastfailedStatusCode = StatusCodes.BadIdentityTokenInvalid;
                    args.IdentityValidationError = new ServiceResult(StatusCodes.BadIdentityTokenInvalid);
                    return;
                }
                //username or password is not provided no anonymous access
                if (string.IsNullOrWhiteSpace(userNameToken.UserName) || string.IsNullOrWhiteSpace(userNameToken.DecryptedPassword))
                {
                    // A blank name or a blank password is refused, which also covers the first
                    // check above.
                    _LastfailedStatusCode = StatusCodes.BadIdentityTokenInvalid;
                    args.IdentityValidationError = new ServiceResult(StatusCodes.BadIdentityTokenInvalid);
                    return;
                }

                //validate the password
                if (!this.VerifyPassword(userNameToken.UserName, userNameToken.DecryptedPassword))
                {
                    // VerifyPassword fails only for an empty password, which the previous check
                    // already excludes.
                    _LastfailedStatusCode = StatusCodes.BadIdentityTokenRejected;
                    args.IdentityValidationError = new ServiceResult(StatusCodes.BadIdentityTokenRejected);
                    return;

                }
                //else userName password combination exists
                else
                {
                    //check for any unauthorized access
                    if (!string.IsNullOrWhiteSpace(userNameToken.UserName) && !string.IsNullOrWhiteSpace(userNameToken.DecryptedPassword))
                    {
                        // n/a => Not authorized to access this account.
                        if (userNameToken.UserName.ToLower() == "n/a" &&
                            userNameToken.DecryptedPassword == "n/a")
                        {
                            // The literal pair n/a and n/a is refused, comparing the name without
                            // regard to case and the password exactly.
                            _LastfailedStatusCode = StatusCodes.BadUserAccessDenied;
                            args.IdentityValidationError = new ServiceResult(StatusCodes.BadUserAccessDenied);
                            return;
                        }

                        //Validate the credentials against the Windows accounts.
                        bool userAuthorizedByCredentials = false;
                        // Domain, application directory and local machine accounts are tried in
                        // turn, and the first acceptance wins.
                        if (ValidateUserPriciple(userNameToken.UserName, userNameToken.DecryptedPassword))
                            userAuthorizedByCredentials = true;
                        if (!userAuthorizedByCredentials)
                        {
                            _LastfailedStatusCode = StatusCodes.BadUserAccessDenied;
                            args.IdentityValidationError = new ServiceResult(StatusCodes.BadUserAccessDenied);
                            return;
                        }
                    }

                    // After the credentials pass, the client application certificate, when
                    // present, must also pass the user certificate validator.
                    if (session.ClientCertificate != null)
                    {
                        ServiceResult errorResult = VerifyCertificate(session.ClientCertificate);
                        if (!StatusCode.IsGood(errorResult.StatusCode))
                        {
                            _LastfailedStatusCode = errorResult.StatusCode;
                            args.IdentityValidationError = new ServiceResult(errorResult.StatusCode);
                            return;
                        }
                    }
                    //If authenication is Ok, Crete user identity validation. Ext.
                    args.Identity = new UserIdentity(userNameToken);
                    Utils.Trace("UserName Token Accepted: {0}", args.Identity.DisplayName);

                    return;
                }
            }

            // This point is reached only for tokens that are not user name tokens, because that
            // branch always returns.
            X509IdentityToken x509Token = args.NewIdentity as X509IdentityToken;

            // check for an X509 token.
            if (x509Token != null && (x509Token.Certificate != null || x509Token.CertificateData != null))
            {
                // The parsed certificate is preferred, otherwise one is built from the raw bytes.
                // Import throws out of the handler if those bytes are not a certificate.
                X509Certificate2 certificate = x509Token.Certificate;
                if (certificate == null)
                {
                    certificate = new X509Certificate2();
                    certificate.Import(x509Token.CertificateData);
                }
                //Note:One X509 certificate cannot have two identities.
                //The client application certificate cannot be used for user validation.
                if (session.ClientCertificate != null && session.ClientCertificate.Thumbprint == certificate.Thumbprint)
                {
                    // Using the client application certificate as the user identity is refused by
                    // thumbprint match, and no code is stored for ActivateSession in this case.
                    args.IdentityValidationError = new ServiceResult(StatusCodes.BadSecurityChecksFailed);
                }
                else
                {
                    // The built certificate is stored back on the token so that UserIdentity
                    // receives it.
                    x509Token.Certificate = certificate;
                    if (x509Token.Certificate != null)
                    {
                        ServiceResult errorResult = VerifyCertificate(x509Token.Certificate);
                        if (!StatusCode.IsGood(errorResult.StatusCode))
                        {
                            _LastfailedStatusCode = errorResult.StatusCode;
                            args.IdentityValidationError = errorResult;
                        }
                        else
                        {
                            int index = session.SessionDiagnostics.ClientDescription.ApplicationUri.IndexOf(':');
                            String cName = session.SessionDiagnostics.ClientDescription.ApplicationUri.Substring(index + 1);
                            args.Identity = new UserIdentity(x509Token);

                            Utils.Trace("X509 Token Accepted: {0}", args.Identity.DisplayName);

                            return;
                        }
                    }
                }
            }

            // check the client certificate for any other identity token.
            else
            {
                // Anonymous and issued tokens end here. Only the client certificate, if any, is
                // checked, and args.Identity is left untouched.
                if (session.ClientCertificate != null)
                {
                    ServiceResult errorResult = VerifyCertificate(session.ClientCertificate);
                    if (!StatusCode.IsGood(errorResult.StatusCode))
                    {
                        _LastfailedStatusCode = errorResult.StatusCode;
                        args.IdentityValidationError = errorResult;
                        return;
                    }
                }

                return;
            }
        }

        /// <summary>
        /// The user name is split on backslashes, so ops\admin gives domain ops and user admin,
        /// while a plain name leaves the domain empty. Parts after the second are ignored, and the
        /// method returns true at the first context that accepts the credentials.
        /// </summary>
        private bool ValidateUserPriciple(string username, string password)
        {
            string domain = String.Empty;
            string userName = String.Empty;
            string userPassword = password;

            //Split the user name if it has domain/username
            string[] individualUserNames = username.Split('\\');
            if (individualUserNames.Count() > 1)
            {
                domain = individualUserNames[0];
                userName = individualUserNames[1];
            }//The input string does not have any domain name
            else
            {
                userName = username;
            }
            //1. Domain user login
            if (Authenticate(domain, userName, userPassword, ContextType.Domain))
            {
                return true;
            }
            //2. Application directory user login
            if (Authenticate(domain, userName, userPassword, ContextType.ApplicationDirectory))
            {
                return true;
            }
            //3. Local user login
            if (Authenticate(domain, userName, userPassword, ContextType.Machine))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The domain name is used only for the Domain context, and the machine and application
        /// directory contexts ignore it. Any exception, such as an unreachable domain, and any
        /// other context type yield false.
        /// </summary>
        private bool Authenticate(string domainName, string userName, string password, ContextType contextType)
        {

            try
            {
                //Domain context
                if (contextType == ContextType.Domain)
                {
                    // Uses the current domain when no domain name is given.
                    using (PrincipalContext domainContext = string.IsNullOrWhiteSpace(domainName) ? new PrincipalContext(ContextType.Domain) : new PrincipalContext(ContextType.Domain, domainName))
                    {
                        // ContextOptions.Negotiate lets Windows choose Kerberos or NTLM for the
                        // credential check.
                        if (!domainContext.ValidateCredentials(userName, password, ContextOptions.Negotiate))
                        {
                            //User access denied
                            return false;
                        }

                        return true;
                    }
                }
                else if (contextType == ContextType.Machine || contextType == ContextType.ApplicationDirectory)
                {
                    //Machine or application directory context
                    using (PrincipalContext machineContext = new PrincipalContext(contextType))
                    {
                        if (!machineContext.ValidateCredentials(userName, password, ContextOptions.Negotiate))
                        {
                            //User access denied
                            return false;
                        }
                        return true;
                    }
                }
            }
            catch (Exception)
            {
                //maybe invalid domain.
                return false;
            }
            return false;
        }

        /// <summary>
        /// This only checks that a password is present and returns false when it is null or empty.
        /// </summary>
        public bool VerifyPassword(string userName, string password)
        {
            if (String.IsNullOrEmpty(password))
            {
                new TranslationInfo("InvalidPassword", "en-US", "Specified password is not valid for user '{0}'.", userName);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The validator outcome is mapped to a ServiceResult. Good means Validate returned
        /// normally. BadCertificateInvalid wraps the exception when Validate throws, and it is also
        /// returned when no validator was configured.
        /// </summary>
        ServiceResult VerifyCertificate(X509Certificate2 certificate)
        {
            if (_UserCertificateValidator == null)
            {
                return new ServiceResult(StatusCodes.BadCertificateInvalid);
            }

            try
            {
                _UserCertificateValidator.Validate(certificate);
            }
            catch (Exception e)
            {
                return new ServiceResult(e, StatusCodes.BadCertificateInvalid);
            }

            ServiceResult result = new ServiceResult(StatusCodes.Good);
            return result;
        }
        #endregion
    }

}
