/*
 * Pairs an item type with the writer type that handles it, both set only in the constructor, for
 * DdItemGeneratorResolver to read as input and output types.
 */
using System;

public class GeneratorMapping : ITypeProvider
{
  private Type _ddItemType;
  private Type _nodeGeneratorType;

  public GeneratorMapping(Type ddItemType, Type nodeGeneratorFactory)
  {
    SetInputType(ddItemType);
    SetOutputType(nodeGeneratorFactory);
  }

  public Type GetInputType()
  {
    return _ddItemType;
  }

  private void SetInputType(Type value)
  {
    _ddItemType = value;
  }

  public Type GetOutputType()
  {
    return _nodeGeneratorType;
  }

  private void SetOutputType(Type value)
  {
    _nodeGeneratorType = value;
  }
}
