/*
 * Declares a formatter for one Type, given the indentation and the parent IFormatter.
 */
using System;
namespace Velledex.CCS.Common.Logging.Interfaces
    {
  public interface IObjectFormatter 
    {
        string Format(object objectToFormat, uint indentationCount,IFormatter formatter);
        Type TypeToFormat { get;}
    }
}
