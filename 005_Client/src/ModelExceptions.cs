using System;

/// <summary>
/// No model provider is registered for the requested model and specifier types.
/// </summary>
public class ModelProviderNotFoundException : Exception
{
    /// <summary>Creates the exception with its message.</summary>
    public ModelProviderNotFoundException(string message) : base(message)
    {
    }
}

/// <summary>
/// A model provider returned no model.
/// </summary>
public class ModelCreationException : Exception
{
    /// <summary>Creates the exception with its message.</summary>
    public ModelCreationException(string message) : base(message)
    {
    }
}

/// <summary>
/// A model provider names no allowed specifier types.
/// </summary>
public class MissingSpecifierTypesException : Exception
{
    /// <summary>Creates the exception with its message.</summary>
    public MissingSpecifierTypesException(string message) : base(message)
    {
    }
}

/// <summary>
/// A model provider names no producible model type.
/// </summary>
public class MissingProducibleTypeException : Exception
{
    /// <summary>Creates the exception with its message.</summary>
    public MissingProducibleTypeException(string message) : base(message)
    {
    }
}

/// <summary>
/// Two model providers produce the same model type for the same specifier type.
/// </summary>
public class DuplicateModelTypeException : Exception
{
    /// <summary>Creates the exception with its message.</summary>
    public DuplicateModelTypeException(string message) : base(message)
    {
    }
}

/// <summary>
/// A model type is not an interface type a model key can hold.
/// </summary>
public class InvalidModelTypeException : Exception
{
    /// <summary>Creates the exception with its message.</summary>
    public InvalidModelTypeException(string message) : base(message)
    {
    }
}

/// <summary>
/// A specifier type is not a class type a model key can hold.
/// </summary>
public class InvalidSpecifierTypeException : Exception
{
    /// <summary>Creates the exception with its message.</summary>
    public InvalidSpecifierTypeException(string message) : base(message)
    {
    }
}

/// <summary>
/// The model context handed to a model provider differs from the one of the view or block the
/// specifier names.
/// </summary>
public class ModelContextMismatchException : Exception
{
    /// <summary>Creates the exception with its message.</summary>
    public ModelContextMismatchException(string message) : base(message)
    {
    }
}
