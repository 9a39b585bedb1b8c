/*
 * Contract that exposes an input Type and an output Type.
 */
using System;

public interface ITypeProvider
{
    Type GetInputType();
    Type GetOutputType();
}
