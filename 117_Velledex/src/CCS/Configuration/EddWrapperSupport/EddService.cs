/*
 * Wraps an EDD wrapper engine for the rest of the service: the constructor checks and stores its
 * resolvers and factories, and Create builds the engine and its callbacks from a binary file.
 * Later calls rely on the engine that Create stores in _eddWrapper. Item lookups turn a
 * ReferenceIdentifier into a wrapper block instance, ask the engine for the item, and rebuild the
 * result as an EddServiceReference whose key sits under the parent's key. Every public method
 * shown first checks _bDisposed and throws ObjectDisposedException once it is set. Engine failures
 * become StatusException, except in the two lookup cases that return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces.Blocks;
using Velledex.CCS.Configuration.Common.Interfaces.DefaultValueRule;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Attributes;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.CommRequest;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Features;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Items;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper;
using Velledex.CCS.Configuration.EddWrapperSupport.Values;
using Velledex.CCS.Configuration.EddWrapperSupport.WrapperResolvers;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.EddWrapperSupport
{
    public partial class EddService : IEddService, IDisposable
    {
        /// <summary>
        /// Built by the constructor, not injected; Create uses it to turn the CommProtocolEnum
        /// argument into the protocol value the engine expects.
        /// </summary>
        private readonly ProtocolResolver _protoResolver;
        private readonly ReferenceIdentifierBuilder _refIdBuilder;
        private readonly WrapperSupportValueConverter _converter;
        private readonly Dictionary<IdedValueItemReferenceIdentifier, ParameterTypeAndSize> _typeAndSizeCache = new Dictionary<IdedValueItemReferenceIdentifier, ParameterTypeAndSize>();
        /// <summary>
        /// Every public method shown checks this flag before doing any work and throws
        /// ObjectDisposedException when it is true.
        /// </summary>
        private bool _bDisposed;
        /// <summary>
        /// Stays null until Create assigns it, so GetHeaderInformation and GetItemById need Create
        /// to have run first; each Create call replaces it with a fresh engine.
        /// </summary>
        private global::EddWrapper.IEddWrapper _eddWrapper;
        /// <summary>
        /// Each shared dictionary below is paired with the lock object declared just before it;
        /// take that lock before reading or changing the dictionary.
        /// </summary>
        private readonly object _referenceArraySetDictionaryLock = new object();
        private readonly Dictionary<int, List<EddServiceReference>> _referenceArraySetDictionary = new Dictionary<int, List<EddServiceReference>>();
        private readonly object _parameterSetDictionaryLock = new object();
        private readonly Dictionary<int, List<EddServiceReference>> _parameterSetDictionary = new Dictionary<int, List<EddServiceReference>>();
        private readonly object _charParamsDictionaryLock = new object();
        private readonly Dictionary<int, uint> _characteristicsParamsDictionary = new Dictionary<int, uint>();
        private readonly IItemSpecResolver _itemSpecResolver;
        private readonly IEddWrapperItemTypeResolver _eddWrapperItemTypeResolver;
        private readonly IAttributeNameResolver _attributeNameResolver;
        private readonly IWrapperInfoResolver _wrapperInforResolver;
        private readonly IAttributeValueResolverLocator _attributeValueResolverLocator;
        private readonly ILogger _logger;
        private readonly IWrapperFactory _wrapperFactory;
        private readonly IFeatureTypeResolver _featureTypeResolver;
        private readonly IRequestDefinitionEnumerableResolver _requestDefinitionEnumerableResolver;
        private readonly ICommandDataItemResolver _commandDataItemResolver;
        private readonly ICommandTransactionFactory _commandTransactionFactory;
        private readonly IEddServiceWrapperReferenceFactory _eddServiceWrapperReferenceFactory;
        private readonly IEddServiceBlockWrapperReferenceFactory _eddServiceWrapperBlockReferenceFactory;
        private readonly IEddServiceWrapperBlockReferenceListFactory _eddServiceWrapperBlockReferenceListFactory;
        private readonly IBlockHandleResolver _blockHandleResolver;
        private readonly IFeatureValueResolverLocator _featureValueResolverLocator;
        private readonly IDefaultValueRule _defaultValueRule;
        private readonly IParameterObjectValueConverter _parameterObjectValueConverter;
        private readonly IDdHeaderResolver _ddHeaderResolver;
        private readonly ICallContextManager _callContextManager;
        /// <summary>
        /// Not readonly because Create assigns it from its argument rather than the constructor.
        /// </summary>
        private IWorkspaceDirector _workspaceDirector;
        private object _classMappingsLock = new object();
        private Dictionary<IdedValueItemReferenceIdentifier, ClassEnum> _classMappings = new Dictionary<IdedValueItemReferenceIdentifier, ClassEnum>();

        /// <summary>
        /// Makes a canonical copy of the locale string given, adding the required terminators and trimming spaces.
        /// A string that already begins with the terminator character is returned unchanged.
        /// </summary>
        /// <param name="userInputLanguage"></param>
        /// <returns>string</returns>
        static string ResolveLanguageName(string userInputLanguage)
        {
            string canonicalName;

            // A null or empty input is reported as ArgumentOutOfRangeException rather than
            // ArgumentNullException.
            if (String.IsNullOrEmpty(userInputLanguage))
            {
                throw new ArgumentOutOfRangeException("userInputLanguage");
            }

            // A string that already starts with the terminator is treated as canonical and is
            // neither lowercased, trimmed nor checked.
            if (userInputLanguage[0] == '|')
            {
                return userInputLanguage;
            }

            // build the canonical form of the locale specification string, which needs always to begin with the terminator character, '|'
            canonicalName = "|"; // start the copy with a leading '|'

            // trim any leading or trailing space
            char[] charsToTrim = { ' ' };
            // ToLower uses the current culture, so the lowercased letters can differ between
            // machine locales.
            var lowerCaseInput = userInputLanguage.ToLower();
            lowerCaseInput = lowerCaseInput.Trim(charsToTrim);

            // Worked example: " EN us-1 " becomes "en us-1" after ToLower and Trim, and the loop
            // copies "en us" before stopping at '-'; the result is "|en us|".
            int i = 0;
            while (i < lowerCaseInput.Count())
            {
                // copy letters and spaces; stop at the first other character
                if ((lowerCaseInput[i] < 'a' || lowerCaseInput[i] > 'z') && lowerCaseInput[i] != ' ')
                {
                    break;
                }
                canonicalName += lowerCaseInput[i];
                i++;
            }
            // Needed because a space can sit just before the character that stopped the copy. For
            // example, "en -x" first builds "|en " and becomes "|en|" only after this trim.
            canonicalName = canonicalName.TrimEnd(charsToTrim);
            canonicalName += "|"; //need to terminate with the terminator character '|'            
            return canonicalName;
        }

        /// <summary>
        /// Gets the logger.
        /// </summary>
        /// <value>The logger.</value>
        public ILogger Logger => _logger;

        /// <summary>
        /// Only the first thirteen dependencies are checked for null. The block reference
        /// factories, block handle resolver, object value converter, header resolver and call
        /// context manager are stored as given.
        /// </summary>
        public EddService(IItemSpecResolver itemSpecResolver,
            IEddWrapperItemTypeResolver eddWrapperItemTypeResolver,
            IAttributeNameResolver attributeNameResolver,
            IWrapperInfoResolver wrapperInforResolver,
            IAttributeValueResolverLocator attributeValueResolverLocator,
            ILogger logger, IWrapperFactory wrapperFactory,
            IFeatureTypeResolver featureTypeResolver,
            IRequestDefinitionEnumerableResolver requestDefinitionEnumerableResolver,
            ICommandDataItemResolver commandDataItemResolver,
            ICommandTransactionFactory commandTransactionFactory,
            IEddServiceWrapperReferenceFactory eddServiceWrapperReferenceFactory,
            IFeatureValueResolverLocator featureValueResolverLocator,
            IDefaultValueRule defaultValueRule,
            IEddServiceBlockWrapperReferenceFactory eddServiceWrapperBlockReferenceFactory,
            IEddServiceWrapperBlockReferenceListFactory eddServiceWrapperBlockReferenceListFactory,
            IBlockHandleResolver blockHandleResolver,
            IParameterObjectValueConverter parameterObjectValueConverter,
            IDdHeaderResolver ddHeaderResolver,
            ICallContextManager callContextManager)
        {
            if (itemSpecResolver == null)
            {
                throw new ArgumentNullException(nameof(itemSpecResolver));
            }

            if (eddWrapperItemTypeResolver == null)
            {
                throw new ArgumentNullException(nameof(eddWrapperItemTypeResolver));
            }

            if (attributeNameResolver == null)
            {
                throw new ArgumentNullException(nameof(attributeNameResolver));
            }

            if (wrapperInforResolver == null)
            {
                throw new ArgumentNullException(nameof(wrapperInforResolver));
            }

            if (attributeValueResolverLocator == null)
            {
                throw new ArgumentNullException(nameof(attributeValueResolverLocator));
            }

            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            if (wrapperFactory == null)
            {
                throw new ArgumentNullException(nameof(wrapperFactory));
            }

            if (featureTypeResolver == null)
            {
                throw new ArgumentNullException(nameof(featureTypeResolver));
            }

            if (requestDefinitionEnumerableResolver == null)
            {
                throw new ArgumentNullException(nameof(requestDefinitionEnumerableResolver));
            }

            if (commandDataItemResolver == null)
            {
                throw new ArgumentNullException(nameof(commandDataItemResolver));
            }

            if (commandTransactionFactory == null)
            {
                throw new ArgumentNullException(nameof(commandTransactionFactory));
            }

            if (eddServiceWrapperReferenceFactory == null)
            {
                throw new ArgumentNullException(nameof(eddServiceWrapperReferenceFactory));
            }

            if (featureValueResolverLocator == null)
            {
                throw new ArgumentNullException(nameof(featureValueResolverLocator));
            }

            if (defaultValueRule == null)
            {
                throw new ArgumentNullException(nameof(defaultValueRule));
            }

            // The protocol resolver, reference identifier builder and value converter are created
            // here rather than passed in, so callers cannot substitute them.
            _bDisposed = false;
            _protoResolver = new ProtocolResolver();
            _itemSpecResolver = itemSpecResolver;
            _eddWrapperItemTypeResolver = eddWrapperItemTypeResolver;
            _attributeNameResolver = attributeNameResolver;
            _wrapperInforResolver = wrapperInforResolver;
            _attributeValueResolverLocator = attributeValueResolverLocator;
            _logger = logger;
            _wrapperFactory = wrapperFactory;
            _featureTypeResolver = featureTypeResolver;
            _requestDefinitionEnumerableResolver = requestDefinitionEnumerableResolver;
            _commandDataItemResolver = commandDataItemResolver;
            _commandTransactionFactory = commandTransactionFactory;
            _eddServiceWrapperReferenceFactory = eddServiceWrapperReferenceFactory;
            _eddServiceWrapperBlockReferenceFactory = eddServiceWrapperBlockReferenceFactory;
            _eddServiceWrapperBlockReferenceListFactory = eddServiceWrapperBlockReferenceListFactory;
            _featureValueResolverLocator = featureValueResolverLocator;
            _defaultValueRule = defaultValueRule;
            _blockHandleResolver = blockHandleResolver;
            _refIdBuilder = new ReferenceIdentifierBuilder();
            _converter = new WrapperSupportValueConverter();
            _parameterObjectValueConverter = parameterObjectValueConverter;
            _ddHeaderResolver = ddHeaderResolver;
            _callContextManager = callContextManager;
        }

        /// <summary>
        /// Gets the header information.
        /// </summary>
        /// <returns></returns>
        public DdHeaderInformation GetHeaderInformation()
        {
            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            // Calls the engine directly, so calling this before Create fails on the null
            // _eddWrapper.
            var wrapperHeaderInfo = _eddWrapper.GetHeaderInformation();

            // The engine's raw header is turned into a DdHeaderInformation by the injected header
            // resolver; no other conversion happens here.
            return _ddHeaderResolver.ResolveHeader(wrapperHeaderInfo);
        }

        /// <summary>
        /// Creates the EDD
        /// </summary>
        /// <param name="binaryFilePath">path to the binary</param>
        /// <param name="engineConfiguration">engine configuration string</param>
        /// <param name="workspaceDirector">WorkspaceDirector</param>
        /// <param name="actionHandler">action handler</param>
        /// <param name="dataSource"> Data Source to use.</param>
        /// <param name="logger">logger</param>
        /// <param name="builtinFactory">builtinFactory to use.</param>
        /// <param name="protocol">protocol to use.</param>
        public void Create(string binaryFilePath, string engineConfiguration, IWorkspaceDirector workspaceDirector, IActionHandler actionHandler, IDataSource dataSource,
            ILogger logger, IBuiltinFactory builtinFactory, CommProtocolEnum protocol)
        {
            // Console tracing is switched on by the EnableEDDConsoleLogging environment variable.
            // When it is unset the check falls back to "False". A value other than true or false,
            // ignoring case, makes bool.Parse throw FormatException.
            if (bool.Parse(Environment.GetEnvironmentVariable("EnableEDDConsoleLogging") ?? bool.FalseString))
            {
                Logger.Log($"EddService.Create({binaryFilePath}, {engineConfiguration}, "
                    + $"<workspaceDirector>, <actionHandler>, <dataSource>, <logger>, <builtinFactory>, {protocol})", nameof(EddService));
            }

            // Throws ArgumentException with the parameter name as its message for a null or empty
            // path; engineConfiguration and builtinFactory are passed to the engine without checks
            // here.
            if (string.IsNullOrEmpty(binaryFilePath))
            {
                throw new ArgumentException(nameof(binaryFilePath));
            }

            if (dataSource == null)
            {
                throw new ArgumentNullException(nameof(dataSource));
            }
                        
            if (logger == null)
            {
                throw new ArgumentNullException(nameof(logger));
            }

            if (workspaceDirector == null)
            {
                throw new ArgumentNullException(nameof(workspaceDirector));
            }

            if (actionHandler == null)
            {
                throw new ArgumentNullException(nameof(actionHandler));
            }

            // The disposed check comes after the argument checks, so bad arguments are reported
            // even on a disposed service.
            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            // Stored before the engine is created, so it is already replaced even if the engine
            // later fails to create.
            _workspaceDirector = workspaceDirector;

            _eddWrapper = _wrapperFactory.CreateEddWrapper();
            // Passing this lets the value callback reach back into the service while the engine
            // runs.
            var paramCallback = _wrapperFactory.CreateParamValueCallback(workspaceDirector, logger, _eddWrapperItemTypeResolver, _defaultValueRule, this);
            // builtinFactory is passed by ref, so the callback factory may replace it. The
            // replacement stays local to this method because Create takes the factory by value.
            var builtinSupportCallback = _wrapperFactory.CreateBuiltInSupportCallback(ref builtinFactory, dataSource, logger, this,_callContextManager);
            
            var eddLogger = _wrapperFactory.CreateEddLogger(logger);
            // The engine fills this struct on failure; its error code and type feed the exception
            // message below.
            EddWrapperErrorStruct errorStruct = default(EddWrapperErrorStruct);
            var wrapperResult = _eddWrapper.Create(binaryFilePath, _protoResolver.ResolveProtocol(protocol),
                paramCallback, builtinSupportCallback, eddLogger, engineConfiguration, out errorStruct);

            // Any nonzero result is a failure. The Status is built from the returned result and
            // the error type, while the message reports the struct's ercode.
            if (wrapperResult != 0)
            {
                var status = new Status(new EddWrapperStatus(new EddWrapperError(wrapperResult, _wrapperInforResolver.GetErrorType(errorStruct.erType))));
                string errMessage = $"Error code {errorStruct.ercode} and type {errorStruct.erType} returned from Edd Wrapper";
                throw new StatusException(status, errMessage);
            }
        }        

        /// <summary>
        /// Resolves the item id from the identifier and hands off to the overload below, passing
        /// the same identifier as the parent of the result.
        /// </summary>
        public EddServiceReference GetItemById(DdItemReferenceIdentifier referenceIdentifier,
            CallHandleContext context)
        {
            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            var itemId = GetItemIdByRefId(referenceIdentifier);

            return GetItemById(referenceIdentifier, itemId, context);
        }        
        public EddServiceReference GetItemById(ReferenceIdentifier parentReferenceIdentifier, uint itemId, CallHandleContext context)
        {
            if (bool.Parse(Environment.GetEnvironmentVariable("EnableEDDConsoleLogging") ?? bool.FalseString))
            {
                Logger.Log($"EddService.GetItemById({parentReferenceIdentifier}, {itemId}, <context>)", nameof(EddService));
            }
            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            // Gives 0 for configuration references or for identifiers that contain no Block
            // element, and that value is passed on to the engine as is.
            int blockInstance = GetBlockInstanceFromRefId(parentReferenceIdentifier);
            var wReference = default(EddWrapper.Interop.WrapperReference);
            var errorStruct = default(EddWrapperErrorStruct);

            // ret is the engine's status; wReference is only used when ret is zero.
            int ret = _eddWrapper.GetItemById(blockInstance, itemId, out wReference, out errorStruct);
            if (ret != 0)
            {
                // Only these two engine return codes produce null. Callers of both overloads must
                // handle a null result, and every other nonzero code throws.
                if (ret == -932 || ret == -1708)
                {
                    // in this place, we have to return null (not throw an exception);
                    return null;
                }
                else
                {
                    // otherwise, we clearly have something to report
                    var status = new Status(new EddWrapperStatus(new EddWrapperError(errorStruct.ercode, _wrapperInforResolver.GetErrorType(errorStruct.erType))));
                    string errMessage = $"Error code and type returned from Edd Wrapper: {errorStruct.ercode}, {errorStruct.erType}";
                    throw new StatusException(status, errMessage);
                }
            }

            // The engine reference is converted first. The returned reference keeps its item type
            // and features, but its key becomes the full key made from the parent's key followed
            // by the item's own key.
            var eddServiceReference = BuildEddServiceReference(wReference);
            return new EddServiceReference(new EddServiceReferenceIdentifier(eddServiceReference.EddServiceReferenceIdentifier.ResolvedItemType,
                _refIdBuilder.MakeFullAttributeAccessKey(parentReferenceIdentifier, eddServiceReference.EddServiceReferenceIdentifier.AttributeAccessKey)), eddServiceReference.Features);
        }

        /// <summary>
        /// Converts a ReferenceIdentifier object into a wrapper block instance. 
        /// This must be a block-level ReferenceIdentifier or an ItemTypeEnum.device reference.
        /// </summary>
        /// <param name="referenceIdentifier">The referenceIdentifier to convert.</param>
        /// <returns>Int. The associated wrapper block instance on success, 0 on failure.</returns>
        public int GetBlockInstanceFromRefId(ReferenceIdentifier referenceIdentifier)
        {
            // 0 is the fallback result for every case that finds no block.
            int iRet = 0;
            if (_bDisposed)
            {
                throw new ObjectDisposedException("EddService has been disposed");
            }

            // Configuration references carry no block key, so they give 0 without looking at key
            // elements.
            if (referenceIdentifier is ConfigurationReferenceIdentifier)
            {
                return iRet;
            }

            // Any other identifier is cast to IDdAttributeAccessIdentifier, and one that does not
            // implement it throws InvalidCastException. The key elements are searched in order,
            // and the first Block element found decides the result.
            foreach (ReferenceIdentifierElement keyElement in ((IDdAttributeAccessIdentifier)referenceIdentifier).AttributeAccessKey.KeyElements.ToList())
            {
                if (keyElement.ItemType == ItemTypeEnum.Block)
                {
                    // That element's ItemId is used as a block index and turned into the engine's
                    // block instance by the block handle resolver.
                    iRet = _blockHandleResolver.GetBlockInstanceByIndex(keyElement.ItemId);
                    return iRet;
                }
            }
            // Reached when no element is a Block, for example with a device-level reference, so
            // the result is 0.
            return iRet;
        }
    }
}
