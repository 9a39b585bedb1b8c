/*
 * Creates a UID base from a BaseRecord, context and system.
 */
using Velledex.CCS.Client.Implementation;
using Velledex.CCS.Client.Interfaces;
using Velledex.CCS.Common.Data;

public interface IUidBaseFactory
{
    IUidBase CreateUidBase(BaseRecord record, IModelContext modelContext, SystemId systemId);
}
