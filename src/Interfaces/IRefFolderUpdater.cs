/*
 * Applies a RefFolderUpdateParameters set of added and removed paths to reference folder content.
 */
namespace Sydalin.DAM.Core.Interfaces
{
    using Sydalin.DAM.Core.DataModels;

    public interface IRefFolderUpdater
    {
        void UpdateRootRefFolderContent(RefFolderUpdateParameters updateParams);
    }
}
