/*
 * Immutable result of opening a catalog; the default struct value means not opened, with a null
 * path.
 */
namespace Sydalin.DAM.Core.DataModels
{
    public struct OpenCatalogResult
    {
        public bool IsCatalogOpened { get; }

        public string CatalogPath { get; }

        public OpenCatalogResult(bool result, string catalogPath)
        {
            IsCatalogOpened = result;
            CatalogPath = catalogPath;
        }
    }
}
