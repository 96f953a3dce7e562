// Stand-in for Sydalin.DAM.Infrastructure.Interfaces (outside DAM framework): working replacement, the path providers src/ reads.
using Common.Infrastructure.ApplicationEnvironment;

namespace Sydalin.DAM.Infrastructure.Interfaces
{
    public interface IDAMPathsProvider : IPathsProvider
    {
        IDAMCatalogPathsProvider CatalogPathsProvider { get; }

        string DefaultDbExtension { get; }

        string SydalinBackupExtension { get; }

        string StatesBackupExtension { get; }

        string ResourcesBackupExtension { get; }

        string ResourcesDirectoryName { get; }

        string CreateDefaultDBCatalogFilePath(string folderPath);

        string GetBlackListFilePath();

        string GetStateSettingsDirectoryPath();

        string GetStateSettingsFilePath();
    }

    public interface IDAMCatalogPathsProvider
    {
        string CurrentCatalogFilePath { get; }

        void SetCatalogFilePath(string catalogFilePath);

        bool TryGetCurrentCatalogFolderPath(out string catalogFolderPath);
    }
}
