using System.Collections.Generic;

/// <summary>
/// What a UID read depended on: the attributes, collections, monikers and values of DD items read while the UID
/// was built. A subscription to the UID subscribes each of them in the configuration. Copies share the lists.
/// </summary>
public class AttributeReadInfo
{
    private readonly List<AttributeFailure> attributes = new List<AttributeFailure>();
    private readonly List<AttributeRequest> collections = new List<AttributeRequest>();
    private readonly List<IMonikerSubscription> monikers = new List<IMonikerSubscription>();
    private readonly List<IValueSubscription> values = new List<IValueSubscription>();

    public void Add(AttributeFailure attribute)
    {
        attributes.Add(attribute);
    }

    public void Add(AttributeRequest collection)
    {
        collections.Add(collection);
    }

    public void Add(IMonikerSubscription moniker)
    {
        monikers.Add(moniker);
    }

    public void Add(IValueSubscription value)
    {
        values.Add(value);
    }

    public List<AttributeFailure> GetAttributes()
    {
        return attributes;
    }

    public List<AttributeRequest> GetCollections()
    {
        return collections;
    }

    public List<IMonikerSubscription> GetMonikers()
    {
        return monikers;
    }

    public List<IValueSubscription> GetValues()
    {
        return values;
    }
}
