// Stand-in for SciChart.Charting.Services (SciChart is not served here).
namespace SciChart.Charting.Services
{
    /// <summary>What a viewport manager gets for one pass of laying out the surface.</summary>
    public class RenderPassInfo
    {
    }
}

namespace SciChart.Charting.DataSeries
{
    /// <summary>The namespace is imported by the views; no member of it is used.</summary>
    internal static class NamespaceDoc
    {
    }
}

namespace SciChart.Charting.Common.Extensions
{
    using System.Windows;
    using System.Windows.Media;

    /// <summary>Extension methods on elements of the visual tree.</summary>
    public static class DependencyObjectExtensions
    {
        /// <summary>The first descendant of type T in the visual tree (depth first), or null.</summary>
        public static T FindVisualChild<T>(this DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }

            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T match)
                {
                    return match;
                }

                var descendant = child.FindVisualChild<T>();
                if (descendant != null)
                {
                    return descendant;
                }
            }

            return null;
        }
    }
}
