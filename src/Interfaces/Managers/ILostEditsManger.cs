using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Core.Interfaces.Managers
{
    /// <summary>
    /// Handles images whose source files can no longer be found: removing them, emptying the list,
    /// or locating them again.
    /// </summary>
    public interface ILostEditsManger
    {
        void RemoveFromLostEdits();

        void EmptyLostEdits();

        /// <summary>
        /// Locate image in FileSystem and change it's path and parent folder
        /// </summary>
        Task<bool> LocateImageAsync(IDAMImageModel lostImage, DirectoryInfo directoryInfo);
        /// <summary>
        /// The Can methods serve as command guards and should match what the actions are able to
        /// do.
        /// </summary>
        bool CanRemoveFromLostEdits();
        bool CanLocateImage();
        Task LocateImageWithNewFolderExecuteAsync();
        /// <summary>
        /// Removes the given images from the lost edits list.
        /// </summary>
        void RemoveImages(List<IDAMImageModel> imageModels);
    }
}
