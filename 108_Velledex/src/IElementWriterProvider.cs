/*
 * Contract that maps a runtime Type to an IElementWriter.
 */
using System;

public interface IElementWriterProvider
{
    IElementWriter GetElementWriter(Type type);
}
