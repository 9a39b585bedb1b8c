/// <summary>
/// What a configuration item node is asked to load.
/// </summary>
public class LoadRequest
{
}

/// <summary>
/// The outcome of loading a configuration item.
/// </summary>
public class LoadResult
{
}

/// <summary>
/// The outcome of an action a configuration item node invoked.
/// </summary>
public class ActionResult
{
}
