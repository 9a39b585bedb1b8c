using Velledex.CCS.Client.Interfaces;
using System;

/// <summary>
/// This is key that is used to store IModels in the ModelCache lookup dictionary.
/// Each key consists of a model type and a model specifier type.
/// </summary>
public class ModelSpecifierKey
{
    /// <summary>
    /// The model type.
    /// </summary>
    private Type modelType;

    /// <summary>
    /// The model specifier type.
    /// </summary>
    private Type specifierType;

    /// <summary>
    /// Gets the model specifier type.
    /// </summary>
    /// <value>
    /// The model specifier type.
    /// </value>
    public Type SpecifierType
    {
        get
        {
            return specifierType;
        }
        private set
        {
            specifierType = value;
        }
    }

    /// <summary>
    /// Gets the type of the model.
    /// </summary>
    /// <value>
    /// The type of the model.
    /// </value>
    public Type ModelType
    {
        get
        {
            return modelType;
        }
        private set
        {
            modelType = value;
        }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="ModelSpecifierKey" /> class.
    /// </summary>
    /// <exception cref="InvalidModelTypeException">
    /// The given model type of {0} is not a valid interface type that the dictionary can contain.
    /// </exception>
    /// <exception cref="InvalidSpecifierTypeException">
    /// The given specifier type of {0} is not a valid class type that the dictionary can contain.
    /// </exception>
    public ModelSpecifierKey(Type modelType, Type modelSpecifierType)
    {
        // A model type must be an interface deriving from IModel, so cache keys are always built
        // from the contract and not from an implementing class.
        if (!modelType.IsInterface)
        {
            throw new InvalidModelTypeException(String.Format("The given model type of {0} is not a valid interface type that the dictionary can contain.", modelType));
        }
        if (!typeof(IModel).IsAssignableFrom(modelType))
        {
            throw new InvalidModelTypeException(String.Format("The given model type of {0} is not a valid interface type that the dictionary can contain.", modelType));
        }
        // The specifier, by contrast, must be a concrete or abstract class implementing
        // IModelSpecifier; an interface here is rejected.
        if (modelSpecifierType.IsInterface)
        {
            throw new InvalidSpecifierTypeException(String.Format("The given specifier type of {0} is not a valid class type that the dictionary can contain.", modelSpecifierType));
        }
        if (!typeof(IModelSpecifier).IsAssignableFrom(modelSpecifierType))
        {
            throw new InvalidSpecifierTypeException(String.Format("The given specifier type of {0} is not a valid class type that the dictionary can contain.", modelSpecifierType));
        }
        // Both types are fixed once the checks pass, and the setters are private, so the hash code
        // of a stored key cannot change while it sits in a dictionary.
        ModelType = modelType;
        SpecifierType = modelSpecifierType;
    }

    /// <summary>
    /// Determines whether the specified <see cref="T:System.Object" />, is equal to this instance.
    /// </summary>
    /// <returns>
    ///   <c>true</c> if the specified <see cref="T:System.Object" /> is equal to this instance; otherwise, <c>false</c>.
    /// </returns>
    /// <param name="obj">The <see cref="T:System.Object" /> to compare with this instance.</param>
    public override bool Equals(object obj)
    {
        // A non-key object becomes null here and MatchesKey then returns false.
        ModelSpecifierKey key = obj as ModelSpecifierKey;
        return MatchesKey(key);
    }

    /// <summary>
    /// Determines whether the specified <see cref="ModelSpecifierKey" /> is equal to this instance.
    /// </summary>
    /// <returns>
    ///   <c>true</c> if the specified <see cref="ModelSpecifierKey" /> is equal to the other
    /// instance; otherwise, <c>false</c>.
    /// </returns>
    /// <param name="other">The <see cref="ModelSpecifierKey" /> to compare with this instance.</param>
    public bool MatchesKey(ModelSpecifierKey other)
    {
        // Cast to object so this null test does not call the overloaded == operator.
        if ((object)other == null)
        {
            return false;
        }
        return ModelType == other.ModelType && SpecifierType == other.SpecifierType;
    }

    /// <summary>
    /// Implements the operator ==.
    /// </summary>
    /// <param name="left">The left key.</param>
    /// <param name="right">The right key.</param>
    /// <returns>
    /// The result of the operator.
    /// </returns>
    public static bool operator ==(ModelSpecifierKey left, ModelSpecifierKey right)
    {
        // Two null keys compare equal; only one null compares unequal.
        if (object.ReferenceEquals(left, right))
        {
            return true;
        }
        if (((object)left == null) || ((object)right == null))
        {
            return false;
        }
        return left.ModelType == right.ModelType && left.SpecifierType == right.SpecifierType;
    }

    /// <summary>
    /// Implements the operator !=.
    /// </summary>
    /// <param name="left">The left key.</param>
    /// <param name="right">The right key.</param>
    /// <returns>
    /// The result of the operator.
    /// </returns>
    public static bool operator !=(ModelSpecifierKey left, ModelSpecifierKey right)
    {
        return !(left == right);
    }

    /// <summary>
    /// Serves as a hash function for a particular type.
    /// </summary>
    /// <returns>
    /// A hash code for the current <see cref="T:System.Object"/>.
    /// </returns>
    public override int GetHashCode()
    {
        // XOR is symmetric, so swapping the two types gives the same hash; Equals still tells such
        // keys apart.
        return ModelType.GetHashCode() ^ SpecifierType.GetHashCode();
    }
}
