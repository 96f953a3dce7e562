using System.Threading.Tasks;

namespace Sydalin.DAM.Core.Interfaces
{
    /// <summary>
    /// Supplies the location where the catalog file is written.
    /// </summary>
    public interface ICatalogPathCreator
    {
        /// <summary>
        /// Returns the path to save the catalog file
        /// </summary>
        /// <remarks>Creates new directory if needed and changes the permissions</remarks>
        Task<string> CreateAsync();
    }
}
