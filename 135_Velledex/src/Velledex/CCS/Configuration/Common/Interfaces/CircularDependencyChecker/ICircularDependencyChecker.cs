using System.Collections.Generic;
using Velledex.CCS.Fdi.Core;

namespace Velledex.CCS.Configuration.Common.Interfaces.CircularDependencyChecker
{
    /// <summary>
    /// Provides an interface for to determine if a device has any circular dependency regarding the Command, Request dependency.
    /// </summary>
    public interface ICircularDependencyChecker
    {
        /// <summary>
        /// Checks if the given IDependencyRecorder has a circular dependency.
        /// </summary>
        /// <param name="dependencyRecorder">IDependencyRecorder to observe.</param>
        /// <returns>True indicates a circular dependency is present; Otherwise false.</returns>
        bool CheckForRequestRecordCircularDependency(IDependencyRecorder dependencyRecorder);

        /// <summary>
        /// Checks if the given IDependencyRecorder has a circular dependency.
        /// </summary>
        /// <param name="dependencyRecorder">IDependencyRecorder to observe.</param>
        /// <returns>True indicates a circular dependency is present; Otherwise false.</returns>
        bool CheckForCommandRecordCircularDependency(IDependencyRecorder dependencyRecorder);

        /// <summary>
        /// Checks if the given IDependencyRecorder has a circular dependency.
        /// </summary>
        /// <param name="dependencyRecorder">IDependencyRecorder to observe.</param>
        /// <returns>True indicates a circular dependency is present; Otherwise false.</returns>
        bool CheckForDefaultingRecordCircularDependency(IDependencyRecorder dependencyRecorder);

        /// <summary>
        /// Checks if the given IDependencyRecorder has a circular dependency.
        /// </summary>
        /// <param name="dependencyRecorder">IDependencyRecorder to observe.</param>
        /// <returns>True indicates a circular dependency is present; Otherwise false.</returns>
        bool CheckForRefreshActionRecordCircularDependency(IDependencyRecorder dependencyRecorder);

        /// <summary>
        /// Get the commands that are a part of circular dependency chain.
        /// </summary>
        /// <param name="dependencyRecorder">DependencyRecorder to be observed.</param>
        /// <returns>Enumerable of CommandListElement.</returns>
        IEnumerable<CommandListElement> GetCircularDependencyCausingCommands(IDependencyRecorder dependencyRecorder);
    }
}
