/*
 * Routes writing and UI updates of a menu element to a writer chosen by menu style. The node's
 * stored style is fetched, adjusted by a resolver picked from the element's local name, and mapped
 * to a writer. Status failures along the way are recorded as status XML on the element.
 */
using System.Xml.Linq;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

public class MenuElementRouter : IElementWriter, IUiElementUpdater
{
	private readonly IMenuStyleResolverFactory resolverFactory;
	private readonly IMenuStyleWriterFactory writerFactory;
	private readonly IStatusXmlFactory statusXmlFactory;
	private readonly IMenuStyleProvider menuStyleProvider;

	public MenuElementRouter(IMenuStyleWriterFactory writerFactory, IStatusXmlFactory statusXmlFactory, IMenuStyleResolverFactory resolverFactory, IMenuStyleProvider menuStyleProvider)
	{
		this.resolverFactory = resolverFactory;
		this.writerFactory = writerFactory;
		this.statusXmlFactory = statusXmlFactory;
		this.menuStyleProvider = menuStyleProvider;
	}

	public void WriteElement(XElement element, XElement target, Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference reference, NodeContext context, ref AttributeReadInfo readInfo)
	{
		try
		{
			this.GetWriter(element, reference, context).WriteElement(element, target, reference, context, ref readInfo);
		}
		catch (StatusException statusException)
		{
			// A StatusException from style resolution or writing, such as an unmapped style from
			// the writer factory, is recorded on the source element instead of propagating.
			this.statusXmlFactory.AddStatus(element, "ElementStatus", statusException.Status);
		}
	}

	public XElement UpdateUiElement(XElement element, XElement target, Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference reference, NodeContext context, ref AttributeReadInfo readInfo)
	{
		XElement result;
		try
		{
			// The chosen writer must also implement IUiElementUpdater; otherwise the cast throws
			// an exception that this catch does not handle.
			result = ((IUiElementUpdater)this.GetWriter(element, reference, context)).UpdateUiElement(element, target, reference, context, ref readInfo);
		}
		catch (StatusException ex)
		{
			// Whatever AddStatus returns is handed back in place of an updated element.
			result = this.statusXmlFactory.AddStatus(element, "ElementStatus", ex.Status);
		}
		return result;
	}

	private IElementWriter GetWriter(XElement element, Velledex.CCS.Configuration.Interfaces.Items.Reference.Reference reference, NodeContext context)
	{
		// The stored style is only a starting point that the resolver may replace, for example
		// Menu becoming Dialog when a menu holds non-menu items.
		IMenuStyleResolver resolver = this.resolverFactory.GetResolver(element.Name.LocalName);
		ImsMenuStyle menuStyle = this.menuStyleProvider.GetMenuStyle(context.UidNode, reference, context.CallContext);
		ImsMenuStyle imsMenuStyle = resolver.ResolveMenuStyle(element, menuStyle, reference, context);
		return this.writerFactory.GetMenuStyleWriter(imsMenuStyle);
	}
}
