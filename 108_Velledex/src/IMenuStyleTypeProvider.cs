/*
 * Contract that exposes one ImsMenuStyle value together with a runtime Type.
 */
using System;
using Velledex.CCS.InformationModel.Fdi.Interfaces;

public interface IMenuStyleTypeProvider
{
    ImsMenuStyle GetMenuStyleValue();
    Type GetMenuStyleType();
}
