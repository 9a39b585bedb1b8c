/*
 * Holds browse path strings as a plain IEnumerable reference; the setter takes no copy, so a lazy
 * sequence re-runs on each enumeration.
 */
using System.Collections.Generic;

namespace Velledex.CCS.InformationModel.Data
{
    public class ModifiedVariableList
    {
        private IEnumerable<string> modifiedVariableBrowsePaths;

        public IEnumerable<string> ModifiedVariableBrowsePaths
        {
            get { return modifiedVariableBrowsePaths; }
            set { modifiedVariableBrowsePaths = value; }
        }
    }
}
