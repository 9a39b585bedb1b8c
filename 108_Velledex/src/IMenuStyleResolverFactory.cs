/// <summary>
/// Contract that returns an IMenuStyleResolver for a string name.
/// </summary>
public interface IMenuStyleResolverFactory
{
    IMenuStyleResolver GetResolver(string name);
}
