/*
 * Creates a preconfigured NLog layout for the type argument: plain text, JSON, or JSON followed by
 * a comma. BuildLayout picks the branch by the type's simple name and casts the new object back to
 * T. Only those three exact types are supported.
 */
using System;
using NLog.Layouts;

namespace Velledex.Orthrus.Logger.LogHelpers
{
    ///<summary>
    /// Builds specified Nlog.Layout type, according to convention.
    /// All relevant options are constructed, under the hood, and the
    /// Layout is returned. of type T where    T : NLog.Layouts.Layout 
    /// </summary>
    public class LayoutBuilder<T> : ICanBuildLayouts<T> where T : Layout
    {
        public T BuildLayout()
        {
            // Matching is by name only, so a subclass of these layouts reaches the default branch
            // and throws.
            switch (typeof(T).Name)
            {
                case "JsonLayout":
                    // Convert.ChangeType returns the object unchanged when its type is exactly T,
                    // so the cast then succeeds.
                    return (T)Convert.ChangeType(GetJsonLayoutSkeleton(), typeof(T));
                case "CompoundLayout":
                    // Each record renders as a JSON object followed by a comma.
                    var compoundLayout = new CompoundLayout
                    {
                        Layouts =
                            {
                                GetJsonLayoutSkeleton(),
                                new SimpleLayout(",")
                            }
                    };
                    return (T)Convert.ChangeType(compoundLayout, typeof(T));
                case "SimpleLayout":
                    var simpleLayout = new SimpleLayout("${longdate}|${level:uppercase=true}|${logger}|${message}");
                    return (T)Convert.ChangeType(simpleLayout, typeof(T));
                default:
                    throw new Exception("Unknown type of Layout to build. Aborting...");
            }
        }

        private JsonLayout GetJsonLayoutSkeleton()
        {
            // Writes date, logger, level and message attributes, plus the event's own properties.
            var jsonLayoutSkeleton = new JsonLayout
            {
                Attributes =
                            {
                                new JsonAttribute("date", "${longdate}"),
                                new JsonAttribute("logger", "${logger}"),
                                new JsonAttribute("level", "${level}"),
                                new JsonAttribute("message", "${message}")
                            },
                MaxRecursionLimit = 100,
                IncludeEventProperties = true,
                RenderEmptyObject = false,
                EscapeForwardSlash = true,
                SuppressSpaces=true,   
            };
            return jsonLayoutSkeleton;
        }
    }
}
