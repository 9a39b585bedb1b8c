/*
 * Defines small immutable records that mark points in a dependency chain. Three end records each
 * recognise, through DependsOn, the start record they close; an info record carries a variable
 * reference, and a note record carries free text. Every record formats itself as one line through
 * the supplied IFormatter: the indentation for the requested depth comes first, and any identifier
 * text is produced by the formatter at depth zero. An end record matches only a start record of
 * its exact paired type whose fields compare equal. Any other record, including null, yields false
 * because the type pattern fails.
 */
using Velledex.CCS.Common.Data.ReferenceIdentifier;
using Velledex.CCS.Common.Data.SendRequest;
using Velledex.CCS.Common.Logging.Interfaces;
using Velledex.CCS.Configuration.Common.Interfaces;
using Velledex.CCS.Fdi.Core;
using System;

/// <summary>
/// Closes the chain entry opened by a start request record; DependsOn pairs the two by
/// operation and variable reference.
/// </summary>
public class DependencyEndRequest : IDependencyRelation, IDependencyRecord, IFormattable
{
  /// <summary>
  /// Together with the reference, this forms the key that pairs this end with its start record.
  /// </summary>
  private readonly RequestOperation operation;
  private readonly IdedValueItemReferenceIdentifier logicalVariableReference;
  public RequestOperation GetOperation()
  {
    return operation;
  }
  public IdedValueItemReferenceIdentifier GetIdentifier()
  {
    return logicalVariableReference;
  }
  public DependencyEndRequest(RequestOperation operation, IdedValueItemReferenceIdentifier logicalVariableReference)
  {
    this.operation = operation;
    this.logicalVariableReference = logicalVariableReference;
  }
  public bool DependsOn(IDependencyRecord otherAsIDependencyRecord)
  {
    bool result = false;
    if (otherAsIDependencyRecord is DependencyStartRequestRecord otherStartRequest)
    {
      // Both values must match, so a start for the same variable but a different operation stays
      // open. Equals is called on the start record's values, so their Equals implementations
      // decide the match.
      if (otherStartRequest.Operation.Equals(GetOperation()) && otherStartRequest.ReferenceIdentifier.Equals(GetIdentifier()))
      {
        result = true;
      }
    }
    return result;
  }
  public string Format(uint indentationCount, IFormatter formatter)
  {
    string indentation = formatter.GetIndentation(indentationCount);
    // Depth zero is passed so that the identifier adds no indentation of its own; the line is
    // indented only once, at its front.
    return $"{indentation}DependencyEndRequest [{GetOperation()}, {formatter.Format(GetIdentifier(), 0)}]";
  }
}

public class DependencyEndVarPostReadAction : IDependencyRelation, IDependencyRecord, IFormattable
{
  private readonly IdedValueItemReferenceIdentifier logicalVariableReference;
  public IdedValueItemReferenceIdentifier GetIdentifier()
  {
    return logicalVariableReference;
  }
  public DependencyEndVarPostReadAction(IdedValueItemReferenceIdentifier logicalVariableReference)
  {
    this.logicalVariableReference = logicalVariableReference;
  }
  public bool DependsOn(IDependencyRecord otherAsIDependencyRecord)
  {
    bool result = false;
    // Only a post-read start can be closed here; a refresh start with the same reference returns
    // false, which keeps the two kinds of chain apart.
    if (otherAsIDependencyRecord is DependencyStartVarPostReadActionRecord otherStartRecord)
    {
      // This record has no operation, so the variable reference alone pairs it with its start.
      if (otherStartRecord.ReferenceIdentifier.Equals(GetIdentifier()))
      {
        result = true;
      }
    }
    return result;
  }
  public string Format(uint indentationCount, IFormatter formatter)
  {
    string indentation = formatter.GetIndentation(indentationCount);
    return $"{indentation}DependencyEndVarPostReadAction  [{formatter.Format(GetIdentifier(), 0)}]";
  }

}

public class DependencyEndVarRefreshAction : IDependencyRelation, IDependencyRecord, IFormattable
{
  private readonly IdedValueItemReferenceIdentifier logicalVariableReference;
  public IdedValueItemReferenceIdentifier GetIdentifier()
  {
    return logicalVariableReference;
  }
  public DependencyEndVarRefreshAction(IdedValueItemReferenceIdentifier logicalVariableReference)
  {
    this.logicalVariableReference = logicalVariableReference;
  }
  public bool DependsOn(IDependencyRecord otherAsIDependencyRecord)
  {
    bool result = false;
    // Accepts only refresh-action start records; a post-read start for the same variable returns
    // false.
    if (otherAsIDependencyRecord is DependencyStartVarRefreshActionRecord otherStartRecord)
    {
      if (otherStartRecord.ReferenceIdentifier.Equals(GetIdentifier()))
      {
        result = true;
      }
    }
    return result;
  }
  public string Format(uint indentationCount, IFormatter formatter)
  {
    string indentation = formatter.GetIndentation(indentationCount);
    return $"{indentation}DependencyEndVarRefreshAction  [{formatter.Format(GetIdentifier(), 0)}]";
  }

}

/// <summary>
/// Unlike the end records, this one has no DependsOn and does not implement
/// IDependencyRelation, so it never closes a start record.
/// </summary>
public class DependencyInfo : IDependencyRecord, IFormattable
{

  private readonly IdedValueItemReferenceIdentifier logicalVariableReference;
  public IdedValueItemReferenceIdentifier GetIdentifier()
  {
    return logicalVariableReference;
  }
  public DependencyInfo(IdedValueItemReferenceIdentifier logicalVariableReference)
  {
    this.logicalVariableReference = logicalVariableReference;
  }
  public string Format(uint indentationCount, IFormatter formatter)
  {
    string indentation = formatter.GetIndentation(indentationCount);
    // The output has the same shape as the end records, so logs can show info and end entries side
    // by side.
    return $"{indentation}DependencyInfo [{formatter.Format(GetIdentifier(), 0)}]";
  }
}

public class DependencyNote : IDependencyRecord, IFormattable
{


  /// <summary>
  /// Stored exactly as given; Format places it between the brackets unchanged, and a null note
  /// renders as empty brackets.
  /// </summary>
  private readonly string note;
  public string GetText()
  {
    return note;
  }
  public DependencyNote(string note)
  {
    this.note = note;
  }
  public string Format(uint indentationCount, IFormatter formatter)
  {
    string indentation = formatter.GetIndentation(indentationCount);
    return $"{indentation}DependencyNote [{GetText()}]";
  }
}
