// Stand-in for Sydalin.DAM.Infrastructure.Interfaces.DAMPathsProvider (outside DAM framework): working replacement, every path derived from one data folder the host gives.
using System.IO;

namespace Sydalin.DAM.Infrastructure.Interfaces
{
    /// <summary>
    /// Settings, the black list and the default catalog live under the data folder. The cache
    /// (history steps and resources) lives next to the current catalog, in the data folder while
    /// no catalog is open.
    /// </summary>
    public class DAMPathsProvider : IDAMPathsProvider
    {
        private const string CatalogDirectoryName = "Catalog";
        private const string CatalogFileName = "Catalog";
        private const string CacheDirectoryName = "CacheDocuments";
        private const string StateSettingsDirectoryName = "DAM";
        private const string StateSettingsFileName = "DAMStateSettings.xml";
        private const string BlackListFileName = "BlackList.json";

        public DAMPathsProvider(string dataFolder, IDAMCatalogPathsProvider catalogPathsProvider = null)
        {
            DataFolder = dataFolder;
            CatalogPathsProvider = catalogPathsProvider ?? new DAMCatalogPathsProvider();
        }

        public string DataFolder { get; }

        public IDAMCatalogPathsProvider CatalogPathsProvider { get; }

        public string DefaultDbExtension => ".db";

        public string HistoryStepExtension => ".step";

        public string SydalinBackupExtension => ".backup";

        public string StatesBackupExtension => ".states";

        public string ResourcesBackupExtension => ".resources";

        public string ResourcesDirectoryName => "Resources";

        public string GetAppSettingsFolder()
        {
            return DataFolder;
        }

        public string GetApplicationDataFolderName()
        {
            return Path.GetFileName(DataFolder.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
        }

        public string CreateDefaultDBCatalogFilePath(string folderPath)
        {
            var folder = string.IsNullOrEmpty(folderPath) ? Path.Combine(DataFolder, CatalogDirectoryName) : folderPath;
            return Path.Combine(folder, CatalogFileName + DefaultDbExtension);
        }

        public string GetCacheFolderPath()
        {
            var baseFolder = CatalogPathsProvider.TryGetCurrentCatalogFolderPath(out var catalogFolder) ? catalogFolder : DataFolder;
            return Path.Combine(baseFolder, CacheDirectoryName);
        }

        public string GetAppResourcePath()
        {
            return Path.Combine(GetCacheFolderPath(), ResourcesDirectoryName);
        }

        public string GetBlackListFilePath()
        {
            return Path.Combine(GetStateSettingsDirectoryPath(), BlackListFileName);
        }

        public string GetStateSettingsDirectoryPath()
        {
            return Path.Combine(DataFolder, StateSettingsDirectoryName);
        }

        public string GetStateSettingsFilePath()
        {
            return Path.Combine(GetStateSettingsDirectoryPath(), StateSettingsFileName);
        }
    }
}
