/*
 * Runs the GET_DYNAMIC_ATTRIBUTE builtin: it reads a dynamic attribute of an item and returns it
 * through a response argument. Execute reads the block index and resolves the item reference
 * against that block instance. It converts the numeric attribute type to a wrapper attribute enum,
 * which the resolver maps to a name enum. It then asks the action handler for the value. Only when
 * the handler returns 0 is the value written to the response argument and success reported.
 * Otherwise abort is returned and the response argument is never touched. Arguments are fetched by
 * the positions named in EddWrapperFdiBuiltinArgOrder.
 */
namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.BuiltinSupport
{
    using System;
    using Velledex.CCS.Common.Data.ReferenceIdentifier;
    using Velledex.CCS.Configuration.EddWrapper.Interop;
    using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Attributes;
    using Velledex.CCS.Configuration.Interfaces.Specifiers;
    using Velledex.CCS.Fdi.Core;

    /// <summary>
    /// Boiler plate implementation for GET_DYNAMIC_ATTRIBUTE
    /// </summary>
    public class GetDynamicAttributeBuiltin : IBuiltinSupport
    {
        private readonly IActionHandler _actionHandler;
        private readonly IAttributeNameResolver _attributeNameResolver;

        public GetDynamicAttributeBuiltin(
            IActionHandler actionHandler,
            IAttributeNameResolver attributeNameResolver)
        {
            _actionHandler = actionHandler;
            _attributeNameResolver = attributeNameResolver;
        }


        public ConfigurationBuiltinArgumentReturnValues Execute(
            CallHandleContext context,
            IConfigurationBuiltinArgumentList argumentList)
        {
            // Abort is the default so that any non-zero handler result falls through to it.
            var result = ConfigurationBuiltinArgumentReturnValues.ReturnAbort;

            argumentList.GetArgument(EddWrapperFdiBuiltinArgOrder.BlockIndex, out var blockIndex);
            // Each cast assumes the argument at that position has the expected kind; a different
            // kind throws InvalidCastException before the handler is called.
            var blockInstance = Convert.ToInt32(((IConfigurationBuiltinVariantArgument)blockIndex).GetVariant());

            argumentList.GetArgument(EddWrapperFdiBuiltinArgOrder.ItemReference,
                out var itemReference);
            // The block instance from the previous step is needed here, so the block index must be
            // read before the item reference is resolved.
            var blockRef = ((IConfigurationBuiltinNonValueReferenceArgument)itemReference).GetNonValueReference(
                blockInstance,
                context);
            
            argumentList.GetArgument(EddWrapperFdiBuiltinArgOrder.AttributeType, out var attributeType);
            // The number is cast to the enum without a range check, so an unnamed value reaches
            // the resolver unchanged.
            var attributeTypeVar =
                (WrapperAttributeEnum)Convert.ToUInt32(((IConfigurationBuiltinVariantArgument)attributeType).GetVariant());
            var wrapperAttributeNameEnum = _attributeNameResolver.ResolveAttributeSpecifierNameEnum(attributeTypeVar);

            object dynamicValue = null;
	    // A return of 0 means success; dynamicValue is only used on that path.
	    if (_actionHandler.GetDynamicAttribute(
                        context,
                        blockRef,
                        wrapperAttributeNameEnum,
                        out dynamicValue) == 0)
            {
                // The concrete argument decides how the value is stored; the variant argument, for
                // example, narrows 64-bit integers to 32 bits and throws if they do not fit.
                argumentList.GetArgument(EddWrapperFdiBuiltinArgOrder.GetDynamicAttributeResponse,
                    out var responseArgument);
                ((IConfigurationBuiltinVariantArgument)responseArgument).SetVariant(dynamicValue);
                result = ConfigurationBuiltinArgumentReturnValues.ReturnSuccess;
            }

            return result;
        }
    }
}
