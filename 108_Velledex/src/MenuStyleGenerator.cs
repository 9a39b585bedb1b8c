using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Velledex.CCS.Common.Data;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using Velledex.CCS.Configuration.Interfaces.Items.Reference;
using Velledex.CCS.Configuration.Interfaces.Specifiers;
using Velledex.CCS.InformationModel.Fdi;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

/// <summary>
/// Resolves the requested menu style for the "Menu" element name and is its own resolver, so the
/// router's factory can hand it out by name.
/// </summary>
public class MenuStyleGenerator : IMenuStyleResolver, IMenuStyleNamed
{
	private List<ImsMenuStyle> menuStyles;
	private ImsMenuStyle activeStyle;

	protected List<ImsMenuStyle> GetMenuStyles()
	{
		return this.menuStyles;
	}

	private void SetMenuStyles(List<ImsMenuStyle> value)
	{
		this.menuStyles = value;
	}

	protected ImsMenuStyle GetActiveStyle()
	{
		return this.activeStyle;
	}

	private void SetActiveStyle(ImsMenuStyle value)
	{
		this.activeStyle = value;
	}

	public MenuStyleGenerator()
	{
		// Styles accepted as requested; any other requested value falls back to the active style.
		this.SetMenuStyles(new List<ImsMenuStyle>
			{
				ImsMenuStyle.Notebook,
				ImsMenuStyle.Tab,
				ImsMenuStyle.Flat,
				ImsMenuStyle.Tree
			});
		this.SetActiveStyle(ImsMenuStyle.Flat);
	}

	public ImsMenuStyle ResolveMenuStyle(XElement element, ImsMenuStyle menuStyle, Reference reference, NodeContext context)
	{
		bool hasNonMenuItems = false;
		// An unlisted style becomes Flat, or Tab when a non-HART menu holds items that are not
		// menus.
		if (!this.GetMenuStyles().Contains(menuStyle))
		{
			if (!(context.Protocol is HartProtocol))
			{
				hasNonMenuItems = this.HasNonMenuItems(reference, context);
			}
			menuStyle = this.GetActiveStyle();
			if (menuStyle == ImsMenuStyle.Flat && hasNonMenuItems)
			{
				menuStyle = ImsMenuStyle.Tab;
			}
		}
		else if (menuStyle == ImsMenuStyle.Tree)
		{
			// A tree is only kept at the top level; inside a page, dialog, group or window it
			// falls back to the active style.
			IEnumerable<XElement> ancestors = element.Ancestors();
			if (ancestors.Any((XElement item) => item.Name == "Page" || item.Name == "Dialog" || item.Name == "Group" || item.Name == "Window"))
			{
				menuStyle = this.GetActiveStyle();
			}
		}
		else if (menuStyle == ImsMenuStyle.Flat)
		{
			if (!(context.Protocol is HartProtocol))
			{
				hasNonMenuItems = this.HasNonMenuItems(reference, context);
			}
			menuStyle = ImsMenuStyle.Flat;
			if (hasNonMenuItems)
			{
				menuStyle = ImsMenuStyle.Tab;
			}
		}
		else if (menuStyle == ImsMenuStyle.Notebook)
		{
			// Self is included, so a notebook that is itself a Dialog is also turned into tabs.
			List<XElement> list = element.AncestorsAndSelf().ToList();
			if (list.Exists((XElement item) => item.Name == "Dialog"))
			{
				menuStyle = ImsMenuStyle.Tab;
			}
		}
		return menuStyle;
	}

	private bool HasNonMenuItems(Reference reference, NodeContext context)
	{
		IEnumerable<Reference> children;
		// A failed child lookup counts as having no non-menu items, which leaves the style Flat.
		if (!ConfigurationSynchronousWrapper.TryGetChildren(context.UidNode, context.CallContext, reference, AttributeKeyword.Items, out children).IsSuccessful)
		{
			return false;
		}
		foreach (Reference child in children)
		{
			if (!(child.DdItem is Menu))
			{
				return true;
			}
		}
		return false;
	}

	public string GetName()
	{
		return "Menu";
	}

	public IMenuStyleResolver GetResolverProvider()
	{
		return this;
	}
}
