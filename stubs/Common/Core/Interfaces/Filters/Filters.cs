// Stand-in for Common.Core.Interfaces.Filters (outside editor framework): plain stand-in, the editor's filter catalogues the host hands in.
namespace Common.Core.Interfaces.Filters
{
    public interface IFiltersInfo
    {
    }

    public interface IWorkspacesList
    {
    }

    public interface IFiltersGroupFactory
    {
    }

    public interface IEffectParameterFactory
    {
    }

    public interface IFilterDTO
    {
    }

    public class FiltersInfo : IFiltersInfo
    {
    }

    public class WorkspacesList : IWorkspacesList
    {
    }

    public class FiltersGroupFactory : IFiltersGroupFactory
    {
    }

    public class EffectParameterFactory : IEffectParameterFactory
    {
    }
}
