/*
 * Chooses the element writer for a data-dictionary item by the item's runtime type. The
 * constructor loads item-type to writer-type pairs from the type providers, and GetDdElementWriter
 * asks the writer provider for the mapped writer type.
 */
using Velledex.CCS.Common.Status;
using Velledex.CCS.Configuration.Interfaces.Items.DDItem;
using System;
using System.Collections.Generic;

public class DdItemGeneratorResolver : IDdElementWriterFactory
{
  private readonly IElementWriterProvider _elementWriterProvider;
  private readonly IDictionary<Type, Type> _ddItemMap = new Dictionary<Type, Type>();

  public DdItemGeneratorResolver(IEnumerable<ITypeProvider> ddItemTypeMaps, IElementWriterProvider elementWriterProvider)
  {
    _elementWriterProvider = elementWriterProvider;

    foreach(ITypeProvider ddItemTypeMap in ddItemTypeMaps)
    {
      // Dictionary.Add throws ArgumentException if two providers return the same input type.
      _ddItemMap.Add(ddItemTypeMap.GetInputType(), ddItemTypeMap.GetOutputType());
    }
  }

  public IElementWriter GetDdElementWriter(DdItem ddItem)
  {
    // Lookup is by exact runtime type, so a subclass of a mapped item type is not found and raises
    // the StatusException.
    if(!_ddItemMap.ContainsKey(ddItem.GetType()))
    {
      throw new StatusException(new Status(StatusCodes.InformationModelStatus.Internal_Error, StatusType.Client, false),
                                String.Format("Generator not found for DDItem type {0}", ddItem.GetType().Name));
    }

    return _elementWriterProvider.GetElementWriter(_ddItemMap[ddItem.GetType()]);
  }
}
