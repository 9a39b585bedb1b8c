/*
 * Holds the outcome of a non-interactive actions run: a configuration status, an abort type and a
 * list of action strings. The list has no setter and is created in the constructor, so it is never
 * null.
 */
using System.Collections.Generic;
using Velledex.CCS.Common.Actions;

namespace Velledex.CCS.Fdi.Core
{
    public partial class NonInteractiveActionsResult
    {
        public ConfigurationStatus ConfigurationStatus { get; set; }
        public AbortTypeEnum AbortTypeEnum { get; set; }
        public List<string> ActionList { get; }

        public NonInteractiveActionsResult()
        {
            ConfigurationStatus = new ConfigurationStatus();
            AbortTypeEnum = default(AbortTypeEnum);
            ActionList = new List<string>();
        }
    }
}
