/*
 * Holds a menu style together with the writer type that handles it; both are set only in the
 * constructor and read by MenuGeneratorFactory to build its table.
 */
using System;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

public class MenuStyleMapping : IMenuStyleTypeProvider
{
	private ImsMenuStyle menuStyle;

	private Type menuStyleType;

	public MenuStyleMapping(ImsMenuStyle menuStyle, Type menuStyleType)
	{
		this.SetMenuStyleValue(menuStyle);
		this.SetMenuStyleType(menuStyleType);
	}

	public ImsMenuStyle GetMenuStyleValue()
	{
		return this.menuStyle;
	}

	private void SetMenuStyleValue(ImsMenuStyle value)
	{
		this.menuStyle = value;
	}

	public Type GetMenuStyleType()
	{
		return this.menuStyleType;
	}

	private void SetMenuStyleType(Type value)
	{
		this.menuStyleType = value;
	}
}
