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
				ImsMenuStyle.Window,
				ImsMenuStyle.Dialog,
				ImsMenuStyle.Menu,
				ImsMenuStyle.Page
			});
		this.SetActiveStyle(ImsMenuStyle.Menu);
	}

	public ImsMenuStyle ResolveMenuStyle(XElement element, ImsMenuStyle menuStyle, Reference reference, NodeContext context)
	{
		bool hasNonMenuItems = false;
		// An unlisted style becomes Menu, or Dialog when a non-HART menu holds items that are not
		// menus.
		if (!this.GetMenuStyles().Contains(menuStyle))
		{
			if (!(context.Protocol is HartProtocol))
			{
				hasNonMenuItems = this.HasNonMenuItems(reference, context);
			}
			menuStyle = this.GetActiveStyle();
			if (menuStyle == ImsMenuStyle.Menu && hasNonMenuItems)
			{
				menuStyle = ImsMenuStyle.Dialog;
			}
		}
		else if (menuStyle == ImsMenuStyle.Page)
		{
			// A page is only kept at the top level; inside a page, dialog, group or window it
			// falls back to the active style.
			IEnumerable<XElement> ancestors = element.Ancestors();
			if (ancestors.Any((XElement item) => item.Name == "Page" || item.Name == "Dialog" || item.Name == "Group" || item.Name == "Window"))
			{
				menuStyle = this.GetActiveStyle();
			}
		}
		else if (menuStyle == ImsMenuStyle.Menu)
		{
			if (!(context.Protocol is HartProtocol))
			{
				hasNonMenuItems = this.HasNonMenuItems(reference, context);
			}
			menuStyle = ImsMenuStyle.Menu;
			if (hasNonMenuItems)
			{
				menuStyle = ImsMenuStyle.Dialog;
			}
		}
		else if (menuStyle == ImsMenuStyle.Window)
		{
			// Self is included, so a window that is itself a Dialog is also turned into a dialog.
			List<XElement> list = element.AncestorsAndSelf().ToList();
			if (list.Exists((XElement item) => item.Name == "Dialog"))
			{
				menuStyle = ImsMenuStyle.Dialog;
			}
		}
		return menuStyle;
	}

	private bool HasNonMenuItems(Reference reference, NodeContext context)
	{
		IEnumerable<Reference> children;
		// A failed child lookup counts as having no non-menu items, which leaves the style Menu.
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
