/*
 * Translates wrapper data into common-side types. A WrapperWorkspace becomes a
 * WrapperWorkspaceInformation, and an interop ErrorType becomes an EddWrapperErrorType through
 * lookup in a static table. The two methods share no state besides that table, which is filled
 * once and only read afterwards. Neither method depends on the other being called first.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Wrapper;

namespace Velledex.CCS.Configuration.EddWrapperSupport.WrapperResolvers
{
    public class WrapperInfoResolver:IWrapperInfoResolver
    {
        /// <summary>
        /// Seventeen pairs, each mapping an ErrorType to its like-named EddWrapperErrorType. An
        /// ErrorType left out here has no translation and makes GetErrorType throw.
        /// </summary>
        private static readonly Dictionary<ErrorType, EddWrapperErrorType> ErrorTypes = new Dictionary<ErrorType, EddWrapperErrorType>
                                       {
                                           {ErrorType.ALL_OK, EddWrapperErrorType.AllOk},
                                           {ErrorType.UNKNOWN_ERROR, EddWrapperErrorType.UnknownError},
                                           {ErrorType.BOUND_CHECK, EddWrapperErrorType.BoundCheck},
                                           {ErrorType.OUT_OF_MEMORY, EddWrapperErrorType.OutOfMemory},
                                           {ErrorType.ITEM_NOT_FOUND, EddWrapperErrorType.ItemNotFound},
                                           {ErrorType.INVALID_ARGUMENT, EddWrapperErrorType.InvalidArgument},
                                           {ErrorType.INVALID_REF_ARGUMENT, EddWrapperErrorType.InvalidRefArgument},
                                           {ErrorType.INVALID_VALUE_ARGUMENT, EddWrapperErrorType.InvalidValueArgument},
                                           {ErrorType.OTHER, EddWrapperErrorType.Other},
                                           {ErrorType.ErType_EddWrapper, EddWrapperErrorType.EddWrapper},
                                           {ErrorType.ErType_EddEngine, EddWrapperErrorType.EddEngine},
                                           {ErrorType.ErType_EddOrphanAttributeErrorFromEngine, EddWrapperErrorType.EddOrphanAttributeErrorFromEngine},
                                           {ErrorType.ErType_System, EddWrapperErrorType.System},
                                           {ErrorType.ErType_ExceptionCOM, EddWrapperErrorType.ExceptionCom},
                                           {ErrorType.ErType_ExceptionMFC, EddWrapperErrorType.ExceptionMfc},
                                           {ErrorType.ErType_ExceptionOthers, EddWrapperErrorType.ExceptionOthers},
                                           {ErrorType.ErType_MethodAborted, EddWrapperErrorType.MethodAborted}
                                       };

        /// <summary>
        /// Builds workspace information rather than resolving an item type. BlockInstance is
        /// narrowed with Convert.ToInt32, which throws OverflowException for a numeric value
        /// outside the int range. The call handle and max age are read through the nested Context
        /// properties without null checks.
        /// </summary>
        public WrapperWorkspaceInformation ResolveEddWrapperItemType(WrapperWorkspace wrapperWorkspace)
        {
            // A null workspace is reported as a NullReferenceException whose message is the
            // parameter name.
            if (wrapperWorkspace == null)
                throw new NullReferenceException("wrapperWorkspace");
            return new WrapperWorkspaceInformation()
            {
                BlockInstance = Convert.ToInt32(wrapperWorkspace.BlockInstance),
                callHandle = wrapperWorkspace.Context.CallHandle,
                wsMaxAge = wrapperWorkspace.Context.Context.MaxAge
            };

        }

        public Velledex.CCS.Common.Status.EddWrapperErrorType GetErrorType(ErrorType errroType)
        {
            EddWrapperErrorType result;
            // TryGetValue avoids the dictionary's own exception, so the thrown
            // KeyNotFoundException names the missing value.
            if (!ErrorTypes.TryGetValue(errroType, out result))
                throw new KeyNotFoundException(string.Format("errroType {0} not found", errroType));
            return result;
        }


    }


}
