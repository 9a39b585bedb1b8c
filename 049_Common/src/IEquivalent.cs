/// <summary>
/// Contract for testing whether one IEquivalent object is equivalent to another, giving a boolean.
/// </summary>
public interface IEquivalent
{
    bool IsEquivalentTo(IEquivalent other);
}
