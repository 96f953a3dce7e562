/*
 * Bundles the inputs for adding a folder under an existing folder node: the path, the parent node,
 * optional image metadata, and flags for subdirectories, image import, selection and renaming.
 * Both constructors null-check the path and the parent before anything else is stored.
 */
using System.Collections.Generic;
using Common.Infrastructure.Extensions;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Core.DataModels
{
    public class AddFolderParameters
    {
        public string Path { get; }

        public FolderNodeModel Parent { get; }

        public bool IncludeSubdirectories { get; }

        public bool AddImages { get; }

        public bool SelectOnAdd { get; }

        public bool RenameOnAdd { get; }

        public IEnumerable<ImageMetadata> ImagesMetadata { get; }

        /// <summary>
        /// Chains to the flag-only constructor, so the null checks run first. ImagesMetadata is
        /// assigned afterwards without a check, so it may be null.
        /// </summary>
        public AddFolderParameters(string path, FolderNodeModel parent, IEnumerable<ImageMetadata> imagesMetadata, bool includeSubdirectories = true, bool selectOnAdd = false, bool renameOnAdd = false, bool addImages = true)
            : this(path, parent, includeSubdirectories, selectOnAdd, renameOnAdd, addImages)
        {
            ImagesMetadata = imagesMetadata;
        }

        /// <summary>
        /// Leaves ImagesMetadata null, so callers that carry metadata must use the overload above.
        /// </summary>
        public AddFolderParameters(string path, FolderNodeModel parent, bool includeSubdirectories = true, bool selectOnAdd = false, bool renameOnAdd = false, bool addImages = true)
        {
            Path = path.OrThrowIfNull(nameof(path));
            Parent = parent.OrThrowIfNull(nameof(parent));
            IncludeSubdirectories = includeSubdirectories;
            SelectOnAdd = selectOnAdd;
            RenameOnAdd = renameOnAdd;
            AddImages = addImages;
        }
    }
}
