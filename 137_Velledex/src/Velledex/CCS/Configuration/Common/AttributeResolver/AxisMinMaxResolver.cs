/*
 * Resolves the axis min/max limited values and collection min/max values attributes of a device
 * description item. The constructor accepts a workspace director only if it also implements
 * IScaledWorkspaceDirector, and stores it as that type. GetAttributes asks the EDD service for the
 * min/max entries. An entry that carries a reference identifier has its value replaced by a scaled
 * value, read through the workspace of the caller's call context. Each entry becomes one
 * AttributeResult, and a failed service call is turned into a StatusException instead of a list.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Common.Interfaces.AttributeResolver;
using Velledex.CCS.Configuration.Interfaces.Results;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;
using System;
using System.Collections.Generic;

namespace Velledex.CCS.Configuration.Common.AttributeResolver
{
    public class AxisMinMaxResolver : AttributeResolver, IAxisMinMaxResolver
    {
        /// <summary>
        /// Held as the scaled interface; GetAttributes casts it back to IWorkspaceDirector to reach
        /// the call context manager.
        /// </summary>
        private IScaledWorkspaceDirector _workspaceDirector;

        //**********************************************************************
        //** Property

        protected IScaledWorkspaceDirector WorkspaceDirector
        {
            get { return _workspaceDirector; }
            set { _workspaceDirector = value; }
        }


        //**********************************************************************
        //** Constructor

        public AxisMinMaxResolver(IEddService eddService, IAttributeValueErrorHandlerLocator errorHandlerLocator,
            ILogger logger, IWorkspaceDirector workspaceDirector)
            : base(eddService, errorHandlerLocator, logger)
        {
            // The scaled read in GetAttributes needs IScaledWorkspaceDirector, so a director
            // without it is rejected here with ArgumentException rather than failing at the first
            // read. A null director also fails here, because the as-cast yields null.
            if (workspaceDirector as IScaledWorkspaceDirector == null)
            {
                throw new ArgumentException("workspaceDirector is not of type IScaledWorkspaceDirector!",nameof(workspaceDirector));
            }
            WorkspaceDirector = workspaceDirector as IScaledWorkspaceDirector;
        }


        //**********************************************************************
        //** Methods

        public override bool CanResolve(IDdAttributeAccessIdentifier ddAttributeAccessIdentifier, AttributeNameEnum attributeName)
        {
            if (ddAttributeAccessIdentifier == null)
            {
                throw new ArgumentNullException(nameof(ddAttributeAccessIdentifier));
            }

            // Both min/max attribute names are accepted; the identifier is only checked for null
            // and is otherwise not inspected.
            if (attributeName == AttributeNameEnum.AxisMinMaxLimitedValues)
            {
                return true;
            }

            return attributeName == AttributeNameEnum.CollectionMinMaxValues;
        }

        public override IEnumerable<AttributeResult> GetAttributes(EddAttributesSpecifier attributesSpecifier, CallHandleContext context)
        {
            if (attributesSpecifier == null)
            {
                throw new ArgumentNullException(nameof(attributesSpecifier));
            }
            var results = new List<AttributeResult>();

            List<Tuple<AttributeNameEnum, object, EddServiceReferenceIdentifier>> eddServiceResults;
            var status =
                EddService.GetAxisMinMaxValue(attributesSpecifier, out eddServiceResults);

            if (status.IsSuccessful)
            {
                foreach (Tuple<AttributeNameEnum, object, EddServiceReferenceIdentifier> eddServiceResult in eddServiceResults)
                {
                    var attributeName = eddServiceResult.Item1;
                    var attributeValueOrError = eddServiceResult.Item2;
                    var eddServiceReferenceIdentifier = eddServiceResult.Item3;

                    // When the service supplies a reference identifier, the value it gave in Item2
                    // is discarded and replaced by the scaled value read for the referenced item.
                    if (eddServiceReferenceIdentifier != null)
                    {
                        var valueReferenceIdentifier = new ReferenceIdentifierBuilder().MakeFullValueReferenceIdentifier
                            (eddServiceReferenceIdentifier.ResolvedItemType, eddServiceReferenceIdentifier.AttributeAccessKey,
                           eddServiceReferenceIdentifier.AttributeAccessKey);


                        // The workspace handle comes from the call context registered for
                        // context.CallHandle, so the read runs in the caller's workspace.
                        var wsHandle =
                            ((IWorkspaceDirector)WorkspaceDirector).CallContextManager.GetCallContext(context.CallHandle)
                                .Workspace.WorkspaceHandle;
                        var gsVal = new GetValueSpecifier(valueReferenceIdentifier, wsHandle, context.Context);

                        // The callback does nothing; the result is collected by passing the
                        // returned handle straight to EndGetScaledValue.
                        var pendingRead = WorkspaceDirector.BeginGetScaledValue(gsVal, context, asyncResult =>
                        {
                        }, null);

                        attributeValueOrError = WorkspaceDirector.EndGetScaledValue(pendingRead).Data;
                    }

                    // A null value, whether given by the service or read from the workspace, gets
                    // a status built from the default CommonStatus value instead of the service
                    // status.
                    if (attributeValueOrError == null)
                    {
                        status = new ConfigurationStatus(default(StatusCodes.CommonStatus));
                    }

                    var result = new AttributeResult(status, attributeValueOrError, attributeName);
                    results.Add(result);
                }
            }
            else
            {
                // A failed service call yields no partial list: the status is replaced with the
                // attribute-XML problem code and thrown inside a StatusException.
                status = new ConfigurationStatus(StatusCodes.ConfigurationStatusCode.ThereWasAProblemWithTheValuesInTheAttributeXmlData);
                throw new StatusException(status, $"Unsuccess getting Axis-Min/Max attribute value");
            }
            return results;
        }
    }
}
