/*
 * Runs the OPC UA server side: it builds the node manager, authenticates each session's user and
 * shuts the node manager down. CreateMasterNodeManager creates one FdiDataAccessNodeManager and
 * keeps it in a field, which Disconnect, CloseSession and Dispose use later. Once the server
 * starts, OnSessionManagerImpersonateUser checks the client certificate and then the user token of
 * each session. It uses ValidateUserPriciple for domain logins and the certificate helpers for
 * certificates. Each rejection is recorded both in _LastfailedStatusCode and in the event's
 * IdentityValidationError.
 */
namespace MideTix 
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using Opc.Ua;
    using Opc.Ua.Server;
    using Opc.Ua.Configuration;
    using System.Security.Cryptography.X509Certificates;
    using System.Linq;
    using System.Security.Principal;
    using System.DirectoryServices.AccountManagement;
    using Opc.Ua.Server.UServer;
    using System.IdentityModel.Selectors;

    #endregion

    /// <summary>
    /// Implements a standard UA server.
    /// </summary>
    public class FdiStandardServer : UAOPCServer
    {
        #region Overridden Methods

        /// <summary>
        /// Set only by CreateMasterNodeManager and cleared by Dispose. Disconnect, CloseSession and
        /// Dispose check it for null, so calls made before startup or after disposal do nothing.
        /// </summary>
        private FdiDataAccessNodeManager _FdiDataAccessNodeManager;
        // Creates a new set of node managers. 
        protected override MasterNodeManager CreateMasterNodeManager(IServerInternal server, ApplicationConfiguration configuration)
        {
            // Create the custom node managers.
            List<INodeManager> nodeManagers = new List<INodeManager>();

            // create the custom node manager.
            _FdiDataAccessNodeManager = new FdiDataAccessNodeManager(server, configuration);
            // add the custom node manager to the list.
            nodeManagers.Add(_FdiDataAccessNodeManager);
            
            // Create master node manager.
            return new MasterNodeManager(server, configuration, null, nodeManagers.ToArray());
        }

        /// <summary>
        /// Shuts the node manager down without disposing it. The hosted service's StopAsync calls
        /// this before ServerStop and Dispose.
        /// </summary>
        public void Disconnect()
        {
            if (_FdiDataAccessNodeManager != null)
                _FdiDataAccessNodeManager.ShutDown();
        }

        public override ResponseHeader CloseSession(
            RequestHeader requestHeader,
            bool deleteSubscriptions)
        {
            // The node manager is notified before the base class closes the session, and it is not
            // told which session is closing.
            if (_FdiDataAccessNodeManager != null)
                _FdiDataAccessNodeManager.CloseSession();
            return base.CloseSession(requestHeader, deleteSubscriptions);
        }

        protected override void OnServerStarted(IServerInternal server)
        {
            Console.WriteLine("Server started...");
            // Clears _ServerStooped and attaches the impersonation handler, so user checks apply
            // from server start onward.
            _ServerStooped = false;
            // Addding custom session management events
            server.SessionManager.ImpersonateUser += OnSessionManagerImpersonateUser;

        }

        protected override void OnServerStopping()
        {
            base.OnServerStopping();
        }

        /// <summary>
        /// Loads the non-configurable properties for the application.
        /// </summary>
        /// <remarks>
        /// These properties are exposed by the server but cannot be changed by administrators.
        /// </remarks>
        protected override ServerProperties LoadServerProperties()
        {
            // ProductUri is empty, and VerifyUserTokenCertificate passes it as the namespace of
            // its error results.
            ServerProperties properties = new ServerProperties
            {
                ManufacturerName = "Velledex Automation Solutions",
                ProductName = "Velledex Modbus Communication Server",
                ProductUri = string.Empty,

                SoftwareVersion = Utils.GetAssemblySoftwareVersion(),
                BuildNumber = Utils.GetAssemblyBuildNumber(),
                BuildDate = Utils.GetAssemblyTimestamp()
            };

            return properties;
        }
        
        protected override void Dispose(bool disposing)
        {
            // Only the managed dispose path releases the node manager. Nulling the field keeps a
            // second Dispose, and any later CloseSession or Disconnect, from touching it.
            if (disposing && _FdiDataAccessNodeManager != null)
            {
                _FdiDataAccessNodeManager.Dispose();
                _FdiDataAccessNodeManager = null;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Checks run in order and stop at the first rejection. A user name token that passes every
        /// check is accepted. An X509 token is accepted only if VerifyUserTokenCertificate does not
        /// throw. Any other token type leaves both Identity and IdentityValidationError unset.
        /// </summary>
        private void OnSessionManagerImpersonateUser(Session session, ImpersonateEventArgs args)
        {
                        
            // Sessions without a client certificate skip this check and go straight to token
            // validation.
            if (session.ClientCertificate != null)
            {
                var result = VerifyCertificate(session.ClientCertificate);
                // Any status that is not Good, uncertain ones included, rejects the session with
                // that same status.
                if(!StatusCode.IsGood(result.StatusCode))
                {
                    _LastfailedStatusCode = result.StatusCode;
                    args.IdentityValidationError = new ServiceResult(result.StatusCode);
                    return;
                }
            }

            UserNameIdentityToken userNameToken = args.NewIdentity as UserNameIdentityToken;
            if (userNameToken != null)
            {
                // A token with no name and no password stops here.
                if(userNameToken.UserName == null && string.IsNullOrWhiteSpace(userNameToken.DecryptedPassword))
                {
                    _LastfailedStatusCode = StatusCodes.BadIdentityTokenInvalid;
                    args.IdentityValidationError = new ServiceResult(StatusCodes.BadIdentityTokenInvalid);
                    return;
                }

                // Validate the User's Identity Token as per UA Specifcation Part 4.
                if (string.IsNullOrWhiteSpace(userNameToken.EncryptionAlgorithm))
                {
                    // A blank EncryptionAlgorithm means the password arrived unencrypted, so the
                    // token is refused even when the credentials would be valid.
                    _LastfailedStatusCode = StatusCodes.BadIdentityTokenInvalid;
                    args.IdentityValidationError = new ServiceResult(StatusCodes.BadIdentityTokenInvalid);
                    return;
                }

                // Catches a blank name that comes with a password, or a name whose password is
                // only whitespace.
                if (string.IsNullOrWhiteSpace(userNameToken.UserName) || string.IsNullOrWhiteSpace(userNameToken.DecryptedPassword))
                {
                    _LastfailedStatusCode = StatusCodes.BadIdentityTokenInvalid;
                    args.IdentityValidationError = new ServiceResult(StatusCodes.BadIdentityTokenInvalid);
                    return;
                }

                // A blank user name or a blank password is rejected above, so only a full pair
                // reaches the domain check.
                if (string.IsNullOrEmpty(userNameToken.DecryptedPassword)) // empty passwords are not permitted
                {
                    _LastfailedStatusCode = StatusCodes.BadIdentityTokenRejected;
                    args.IdentityValidationError = new ServiceResult(StatusCodes.BadIdentityTokenRejected);
                    return;
                }

                // Restricting authentication type
                if (!string.IsNullOrWhiteSpace(userNameToken.UserName) && !string.IsNullOrWhiteSpace(userNameToken.DecryptedPassword))
                {
                    // The name is compared ignoring case but the password must be exactly n/a. So
                    // "N/A" with "n/a" is refused here, while "n/a" with "N/A" goes on to the
                    // domain check.
                    if(userNameToken.UserName.ToLower() == "n/a" && userNameToken.DecryptedPassword == "n/a")
                    {
                        _LastfailedStatusCode = StatusCodes.BadUserAccessDenied;
                        args.IdentityValidationError = new ServiceResult(StatusCodes.BadUserAccessDenied);
                        return;
                    }

                    bool isValid = false;

                    // An exception thrown by ValidateUserPriciple is not caught here and leaves
                    // this handler.
                    if (ValidateUserPriciple(userNameToken.UserName, userNameToken.DecryptedPassword))
                    {
                        isValid = true;
                    }

                    if (!isValid)
                    {
                        _LastfailedStatusCode = StatusCodes.BadUserAccessDenied;
                        args.IdentityValidationError = new ServiceResult(StatusCodes.BadUserAccessDenied);
                        return;
                    }
                }
                args.Identity = new UserIdentity(userNameToken);
                Utils.Trace("UserName Token Accepted: {0}", args.Identity.DisplayName);
                return;
            }

            // check for x509 user token.
            X509IdentityToken x509Token = args.NewIdentity as X509IdentityToken;
            if (x509Token != null)
            {
                // Throws a ServiceResultException for a rejected certificate, so the identity
                // below is set only for certificates that pass.
                VerifyUserTokenCertificate(x509Token.Certificate);
                args.Identity = new UserIdentity(x509Token);
                Utils.Trace("X509 Token Accepted: {0}", args.Identity.DisplayName);
                return;
            }
        }
        #endregion

        private void VerifyUserTokenCertificate(X509Certificate2 certificate)
        {
            try
            {
                CertificateValidator.Validate(certificate);
            }
            catch (Exception e)
            {
                TranslationInfo info;
                StatusCode result = StatusCodes.BadIdentityTokenRejected;

                ServiceResultException se = e as ServiceResultException;
                // Only BadCertificateUseNotAllowed maps to BadIdentityTokenInvalid with an
                // invalid-certificate message. Every other failure, including exceptions that are
                // not service exceptions, stays BadIdentityTokenRejected with an untrusted
                // message.
                if (se != null && se.StatusCode == StatusCodes.BadCertificateUseNotAllowed)
                {
                    info = new TranslationInfo(
                        "InvalidCertificate",
                        "en-US",
                        "'{0}' is an invalid user certificate.",
                        certificate.Subject);

                    result = StatusCodes.BadIdentityTokenInvalid;
                }
                else
                {
                    info = new TranslationInfo(
                        "UntrustedCertificate",
                        "en-US",
                        "'{0}' is not a trusted user certificate.",
                        certificate.Subject);
                }
                // The thrown exception carries the chosen code, the translation key as symbolic
                // id, the empty ProductUri as namespace and the localized text. The original
                // exception is not attached.
                throw new ServiceResultException(new ServiceResult(
                    result,
                    info.Key,
                    LoadServerProperties().ProductUri,
                    new LocalizedText(info)));
            }
        }

        // Validate the principle is valid DOMAIN user account.
        private bool ValidateUserPriciple(string username, string password)
        {

            // Get the domain name (optional)
            var domainName = string.Empty;
            var splitCreds = username.Split(@"\".ToCharArray());
            // With a domain part, the context below targets that domain. Without one, it targets
            // the domain of the account the process runs under.
            if (splitCreds.Count() > 1)
            {
                domainName = splitCreds[0];
                username = splitCreds[1];
            }
           
            // Set the context type as required.
            using (PrincipalContext context = string.IsNullOrWhiteSpace(domainName) ? 
                                                                new PrincipalContext(ContextType.Domain) :  
                                                                new PrincipalContext(ContextType.Domain, domainName))
            {
                // validate the credentials
                if (!context.ValidateCredentials(
                         username,
                         password,
                         ContextOptions.Negotiate))
                { 
                    // Negotiate lets Windows choose the authentication protocol. Wrong credentials
                    // return false here rather than throwing, and the using block disposes the
                    // context on both return paths.
                    return false;
                }

                return true;
            }
        }

        private ServiceResult VerifyCertificate(X509Certificate2 certificate)
        {
            ServiceResult serverCertResult = new ServiceResult(StatusCodes.Good);
           
            // verify the client certificate.
            // user validation is redifined becasue we are overriding the OnSessionManagerImpersonateUser
            try
            {
                CertificateValidator.Validate(certificate);
            }
            catch (ServiceResultException e)
            {
                // A ServiceResultException keeps its own status code, which the caller stores and
                // returns to the client.
                serverCertResult = new ServiceResult(e.StatusCode);
            }
            catch(Exception ex)
            {
                // A null certificate maps to BadIdentityTokenRejected. Any other unexpected
                // exception maps to BadSecurityChecksFailed with the exception attached.
                if (certificate == null)
                {
                    serverCertResult = new ServiceResult(ex, StatusCodes.BadIdentityTokenRejected);
                    return serverCertResult;
                }

                TranslationInfo info = new TranslationInfo(
                    "InvalidCertificate",
                    "en-US",
                    "'{0}' is not a trusted user certificate.",
                    certificate.Subject);
                
                serverCertResult = new ServiceResult(ex, StatusCodes.BadSecurityChecksFailed);
            }
            return serverCertResult;
        }
    }
}
