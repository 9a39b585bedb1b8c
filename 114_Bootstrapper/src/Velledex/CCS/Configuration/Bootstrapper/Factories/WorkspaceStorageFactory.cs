using System.Collections.Generic;

using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceDirector;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.CCS.Configuration.Bootstrapper.Factories
{
    /// <summary>
    /// Every call creates new validator instances, so no two storages share validator objects.
    /// </summary>
    public class WorkspaceStorageFactory : IWorkspaceStorageFactory
    {
        public IWorkspaceStorage CreateWorkspaceStorage(IDataItemFactory dataItemFactory)
        {
            // This list matches the one in CreateLocalWorkspaceStorage, twenty validators in the
            // same order. A validator added to only one list makes the two storage kinds validate
            // differently.
            var variablevalidators = new List<IVariableValidator>
            {
               new VariableValidator1(),
               new VariableValidator2(),
               new VariableValidator3(),
               new VariableValidator4(),
               new VariableValidator5(),
               new VariableValidator6(),
               new VariableValidator7(),
               new VariableValidator8(),
               new VariableValidator9(),
               new VariableValidator10(),
               new VariableValidator11(),
               new VariableValidator12(),
               new VariableValidator13(),
               new VariableValidator14(),
               new VariableValidator15(),
               new VariableValidator16(),
               new VariableValidator17(),
               new VariableValidator18(),
               new VariableValidator19(),
               new VariableValidator20()
            };

            return new ValidatedWorkspaceStorage(dataItemFactory, variablevalidators);
        }

        /// <summary>
        /// Same validator set as CreateWorkspaceStorage. The local storage also receives the EDD
        /// service, logger and sync service.
        /// </summary>
        public ILocalWorkspaceStorage CreateLocalWorkspaceStorage(IDataItemFactory dataItemFactory, IEddService eddService, ILogger logger, ISyncService syncService)
        {
            var variablevalidators = new List<IVariableValidator>
            {
                new VariableValidator1(),
                new VariableValidator2(),
                new VariableValidator3(),
                new VariableValidator4(),
                new VariableValidator5(),
                new VariableValidator6(),
                new VariableValidator7(),
                new VariableValidator8(),
                new VariableValidator9(),
                new VariableValidator10(),
                new VariableValidator11(),
                new VariableValidator12(),
                new VariableValidator13(),
                new VariableValidator14(),
                new VariableValidator15(),
                new VariableValidator16(),
                new VariableValidator17(),
                new VariableValidator18(),
                new VariableValidator19(),
                new VariableValidator20()
            };

            return new LocalValidatedWorkspaceStorage(dataItemFactory, variablevalidators, eddService, logger, syncService);

        }
    }
}
