/*
 * Maps each menu style to a writer type, building the table once from the injected mappings. On
 * each request it asks the element writer provider for a writer of the mapped type.
 */
using System;
using System.Collections.Generic;
using Velledex.CCS.Common.Status;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

public class MenuGeneratorFactory : IMenuStyleWriterFactory
{
	private readonly IElementWriterProvider elementWriterProvider;
	private readonly IDictionary<ImsMenuStyle, Type> writerTypes = new Dictionary<ImsMenuStyle, Type>();

	public MenuGeneratorFactory(IEnumerable<IMenuStyleTypeProvider> mappings, IElementWriterProvider elementWriterProvider)
	{
		this.elementWriterProvider = elementWriterProvider;
		foreach (IMenuStyleTypeProvider current in mappings)
		{
			// Dictionary.Add throws if two mappings give the same style, so each style may appear
			// only once.
			this.writerTypes.Add(current.GetMenuStyleValue(), current.GetMenuStyleType());
		}
	}

	public IElementWriter GetMenuStyleWriter(ImsMenuStyle menuStyle)
	{
		if (!this.writerTypes.ContainsKey(menuStyle))
		{
			// An unmapped style raises a StatusException, which MenuElementRouter turns into
			// element status.
			throw new StatusException(new Status(StatusCodes.InformationModelStatus.Unknown, StatusType.ErrorServerError, false), string.Format("Generator not found for menu style {0}", menuStyle));
		}
		Type type = this.writerTypes[menuStyle];
		return this.elementWriterProvider.GetElementWriter(type);
	}
}
