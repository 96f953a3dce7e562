// Stand-in for Sydalin.DAM.Infrastructure.Interfaces.DAMCatalogPathsProvider (outside DAM framework): working replacement, keeps the path of the open catalog.
using System.IO;

namespace Sydalin.DAM.Infrastructure.Interfaces
{
    public class DAMCatalogPathsProvider : IDAMCatalogPathsProvider
    {
        public string CurrentCatalogFilePath { get; private set; }

        public void SetCatalogFilePath(string catalogFilePath)
        {
            CurrentCatalogFilePath = catalogFilePath;
        }

        public bool TryGetCurrentCatalogFolderPath(out string catalogFolderPath)
        {
            catalogFolderPath = string.IsNullOrEmpty(CurrentCatalogFilePath) ? null : Path.GetDirectoryName(CurrentCatalogFilePath);
            return !string.IsNullOrEmpty(catalogFolderPath);
        }
    }
}
