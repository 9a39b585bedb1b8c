namespace Velledex.DeviceUI.UidRenderer.Common
{
    /// <summary>
    /// How a container brings one of its items up to date when its content is published again.
    /// </summary>
    public enum StateUpdateStrategy
    {
        /// <summary>Updated on every publish.</summary>
        Always = 0,

        /// <summary>Updated on the first publish only.</summary>
        OneTime,

        /// <summary>Updated on every publish, as it depends on other items.</summary>
        Relational,
    }
}
