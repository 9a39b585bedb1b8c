namespace Velledex.CCS.Client.Interfaces
{
    using Results;

    /// <summary>
    /// A model that gives direct accessors to three named top-level functional groups: configure,
    /// diagnostic and process variables.
    /// </summary>
    public interface ITopLevelFunctionalGroupsAlias : IModel
    {
        SingleResult<ITopLevelFunctionalGroup> GetConfigureFunctionalGroup();
        SingleResult<ITopLevelFunctionalGroup> GetDiagnosticFunctionalGroup();
        SingleResult<ITopLevelFunctionalGroup> GetProcessVariablesFunctionalGroup();
    }
}
