/// <summary>
/// Contract that exposes a string name together with an IMenuStyleResolver.
/// </summary>
public interface IMenuStyleNamed
{
    string GetName();
    IMenuStyleResolver GetResolverProvider();
}
