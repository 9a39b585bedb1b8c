/*
 * Handles a builtin that sets a dynamic attribute on an item. It reads four positional arguments:
 * namespace, item reference, attribute identifier and new value. It resolves the reference and the
 * attribute name, asks the action handler to apply the value and maps the resulting status to a
 * builtin return value.
 */
using Velledex.CCS.Common.Status.StatusCodes;
using Velledex.CCS.Configuration.EddWrapper.Interop;
using Velledex.CCS.Configuration.EddWrapperSupport.Common.Interfaces.Attributes;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.EddWrapperSupport.Common.BuiltinSupport
{
    public class SetDynamicAttributeBuiltin : IBuiltinSupport
    {
        private readonly IActionHandler _actionHandler;
        private readonly IAttributeNameResolver _attributeNameResolver;
        public SetDynamicAttributeBuiltin(IActionHandler actionHandler,
                                          IAttributeNameResolver attributeNameResolver)
        {
            _actionHandler = actionHandler;
            _attributeNameResolver = attributeNameResolver;
        }

        public ConfigurationBuiltinArgumentReturnValues Execute(CallHandleContext context,
                                                                IConfigurationBuiltinArgumentList argumentList)
        {
            ConfigurationBuiltinArgumentReturnValues result;
            IConfigurationBuiltinArgument builtinNamespace;
            IConfigurationBuiltinArgument builtinReference;
            IConfigurationBuiltinArgument builtinMemberId;
            IConfigurationBuiltinArgument builtinValue;
            argumentList.GetArgument(0, out builtinNamespace);
            // The namespace must be read first, because resolving the reference at index 1 needs
            // it.
            var nameSpace = System.Convert.ToInt32(((IConfigurationBuiltinVariantArgument)builtinNamespace).GetVariant());
            argumentList.GetArgument(1, out builtinReference);
            var itemIdReferenceIdentifier =
                ((IConfigurationBuiltinNonValueReferenceArgument)builtinReference).GetNonValueReference(nameSpace, context);
            argumentList.GetArgument(2, out builtinMemberId);
            // The number is cast straight to WrapperAttributeEnum, so a value with no matching
            // member still reaches the resolver unchanged.
            var attributeNameEnum = (WrapperAttributeEnum)System.Convert.ToUInt32(((IConfigurationBuiltinVariantArgument)builtinMemberId).GetVariant());
            var attributeNameSpecifier = _attributeNameResolver.ResolveAttributeSpecifierNameEnum(attributeNameEnum);
            argumentList.GetArgument(3, out builtinValue);
            // The value is passed on as the raw variant with no conversion here; any rejection
            // shows up only through the status that SetDynamicAttribute returns.
            var value = ((IConfigurationBuiltinVariantArgument)builtinValue).GetVariant();
            var updateResult = _actionHandler.SetDynamicAttribute(context, itemIdReferenceIdentifier, attributeNameSpecifier, value);
            // Every status other than Success, whatever its cause, is reported as
            // BuiltinArgumentValueTypeMismatch.
            switch (updateResult)
            {
                case ConfigurationStatusCode.Success:
                    result = ConfigurationBuiltinArgumentReturnValues.BuiltinArgumentValueIsValid;
                    break;
                default:
                    result = ConfigurationBuiltinArgumentReturnValues.BuiltinArgumentValueTypeMismatch;
                    break;
            }
        return result;
            }
        }
}
