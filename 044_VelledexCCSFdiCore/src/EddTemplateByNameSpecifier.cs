namespace Velledex.CCS.Fdi.Core
{
    /// <summary>
    /// Specifier for GetDdTemplateByName: the symbol name of the template.
    /// </summary>
    public class EddTemplateByNameSpecifier
    {
        public EddTemplateByNameSpecifier(string templateSymbolName, CallHandleContext context)
        {
            TemplateSymbolName = templateSymbolName;
            Context = context;
        }

        public string TemplateSymbolName { get; }

        public CallHandleContext Context { get; }
    }
}
