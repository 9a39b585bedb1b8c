// Stand-in for SciChart.Data.Numerics (SciChart is not served here).
namespace SciChart.Data.Numerics
{
    /// <summary>The namespace is imported by the views; no member of it is used.</summary>
    internal static class NamespaceDoc
    {
    }
}
