/*
 * Creates validated storage for workspace data items. Both methods build a fresh list of twenty
 * variable validators and pass it with the data item factory to a new storage object. The first
 * returns a plain DataItemWorkspace; the second returns a LocalWorkspaceStorage that also takes
 * the EDD service, logger and sync service.
 */
using System.Collections.Generic;

using Velledex.CCS.Configuration.Common;
using Velledex.CCS.Configuration.Common.Data;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceStorage;
using Velledex.CCS.Configuration.Common.Interfaces.WorkspaceDirector;
using Velledex.CCS.Common.ExternalServices.DeviceServices.Interfaces;
using Velledex.CCS.Fdi.Core;
using Velledex.CCS.Common.Logging.Interfaces;

namespace Velledex.CCS.Configuration.Bootstrapper.Factories
{
    public class WorkspaceStorageFactory : IWorkspaceStorageFactory
    {
        public IWorkspaceStorage CreateWorkspaceStorage(IDataItemFactory dataItemFactory)
        {
            // A new list and new validator instances are made on every call, so storages never
            // share validator objects; the storage receives the validators in the order listed.
            var variablevalidators = new List<IVariableValidator>
            {
               new DurationVariableValidator(),
               new NoOpVariableValidator(),
               new DoubleRangeValidator(),
               new FloatRangeValidator(),
               new BitStringSizeValidator(),
               new StringVariableValidator(),
               new Type19VariableValidator(),
               new VisibleVariableValidator(),
               new StringValueValidator(),
               new DateRangeValidator(),
               new UnsignedVariableValidator(),
               new Type17VariableValidator(),
               new StringVariableValidator2(),
               new FeatureValueValidator(),
               new IndexVariableValidator(),
               new DateTimeMinimumValidator(),
               new OctetVariableValidator(),
               new IntegerRangeValidator(),
               new EnumVariableValidator(),
               new PackedAsciiVariableValidator()
            };

            // WorkspaceFactory's builders call this once for each workspace they create.
            return new DataItemWorkspace(dataItemFactory, variablevalidators);
        }

        /// <summary>
        /// Repeats the same twenty validators in the same order as CreateWorkspaceStorage; editing
        /// one list does not change the other.
        /// </summary>
        public ILocalWorkspaceStorage CreateLocalWorkspaceStorage(IDataItemFactory dataItemFactory, IEddService eddService, ILogger logger, ISyncService syncService)
        {
            var variablevalidators = new List<IVariableValidator>
            {
                new DurationVariableValidator(),
                new NoOpVariableValidator(),
                new DoubleRangeValidator(),
                new FloatRangeValidator(),
                new BitStringSizeValidator(),
                new StringVariableValidator(),
                new Type19VariableValidator(),
                new VisibleVariableValidator(),
                new StringValueValidator(),
                new DateRangeValidator(),
                new UnsignedVariableValidator(),
                new Type17VariableValidator(),
                new StringVariableValidator2(),
                new FeatureValueValidator(),
                new IndexVariableValidator(),
                new DateTimeMinimumValidator(),
                new OctetVariableValidator(),
                new IntegerRangeValidator(),
                new EnumVariableValidator(),
                new PackedAsciiVariableValidator()
            };

            return new LocalWorkspaceStorage(dataItemFactory, variablevalidators, eddService, logger, syncService);

        }
    }
}
