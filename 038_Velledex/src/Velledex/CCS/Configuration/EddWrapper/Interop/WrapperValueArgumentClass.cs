/*
 * Provides the base value argument, which stores its argument type. It reports that type through a
 * public override and two explicit interface implementations, all routed through GetTypeInternal.
 * FromType builds the argument object that matches a given type and variant.
 */
namespace Velledex.CCS.Configuration.EddWrapper.Interop;

public class WrapperValueArgumentClass: WrapperArgumentClass, WrapperValueArgument, IWrapperValueArgument, IWrapperArgument
{
    private readonly WrapperArgumentTypeEnumerations type;
    internal WrapperValueArgumentClass(WrapperArgumentTypeEnumerations type)
    {
        this.type = type;
    }

    /// <summary>
    /// Overriding this changes what all three GetArgumentType paths return.
    /// </summary>
    protected virtual WrapperArgumentTypeEnumerations GetTypeInternal()
    {
        return type;
    }

    WrapperArgumentTypeEnumerations IWrapperValueArgument.GetArgumentType()
    {
        return GetTypeInternal();
    }

    public override WrapperArgumentTypeEnumerations GetArgumentType()
    {
        return GetTypeInternal();
    }

    WrapperArgumentTypeEnumerations IWrapperArgument.GetArgumentType()
    {
        return GetTypeInternal();
    }

    public static WrapperValueArgument FromType(WrapperArgumentTypeEnumerations type, EddWrapperXProto.VariantXP variant)
    {
        WrapperValueArgument argument = null;
        switch (type)
        {
            // None gets a bare argument that carries only its type and ignores the variant.
            case WrapperArgumentTypeEnumerations.WrapperArgumentTypeNone:
                argument = new WrapperValueArgumentClass(type);
                break;
            case WrapperArgumentTypeEnumerations.WrapperArgumentTypeVariant:
                argument = new WrapperVariantArgumentClass(variant);
                break;
            case WrapperArgumentTypeEnumerations.WrapperArgumentTypeLONGLONG:
                argument = new WrapperLONGLONGArgumentClass(variant);
                break;
            case WrapperArgumentTypeEnumerations.WrapperArgumentTypeULONGLONG:
                argument = new WrapperULONGLONGArgumentClass(variant);
                break;
        }

        // Any other type falls through the switch and returns null, and GetFeature then
        // substitutes a plain typed argument.
        return argument;
    }
}
