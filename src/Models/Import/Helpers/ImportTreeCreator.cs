/*
 * Places grouped import images into the destination catalog. A group whose directory already has a
 * folder model gets its images added straight through the import manager. Any other group is hung
 * into an in-memory tree of FolderTreeNodeDTO rooted at the destination directory, and that tree's
 * new nodes are collected and returned.
 */
using Common.Core.Extensions;
using Common.Core.Helpers;
using Common.Infrastructure.DataModels.Abstract;
using Common.Infrastructure.Extensions;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models.Nodes;
using Sydalin.DAM.Core.Models.Nodes.Image;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Sydalin.DAM.Core.Helpers;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Core.Models.Import.DataModels;
using Sydalin.DAM.Infrastructure.Enums;
using Sydalin.DAM.Infrastructure.Enums.Import;
using Sydalin.DAM.Infrastructure.Helpers;
using Sydalin.DAM.Infrastructure.Settings;

namespace Sydalin.DAM.Core.Models.Import.Helpers
{
    public class ImportTreeCreator
    {
        private readonly FolderNodeModel _destinationFolder;
        private readonly INodeManager _nodeManager;
        private readonly ProgressReporter _progressReporter;
        private readonly CancellationToken _token;
        private readonly FolderTreeNodeDTO _rootNode;
        private readonly List<FolderTreeNodeDTO> _newTreeNodes;

        public ImportTreeCreator(DirectoryInfo destinationDirectory,
                                 FolderNodeModel destinationFolder,
                                 INodeManager nodeManager,
                                 ProgressReporter progressReporter,
                                 CancellationToken token)
        {
            _destinationFolder = destinationFolder;
            _nodeManager = nodeManager;
            _progressReporter = progressReporter;
            _token = token;
            _rootNode = new FolderTreeNodeDTO(destinationDirectory, destinationFolder.DBFolder);
            _newTreeNodes = new List<FolderTreeNodeDTO>();
        }

        public IEnumerable<FolderTreeNodeDTO> CreateNewTreeNodes(IEnumerable<ImportFolderDTO> groupedImages)
        {
            // SelectMany is lazy: no images are added and no nodes are built until the result is
            // enumerated, and enumerating it again repeats that work.
            return groupedImages.SelectMany(importFolder =>
            {
                var equilantModelFolder = SearchModelHelper.FindFolderModel(_destinationFolder, importFolder.DirectoryInfo);
                if (equilantModelFolder != null)
                {
                    _nodeManager.ImportManager.AddImagesToFolder(equilantModelFolder, importFolder.ImagesData, _progressReporter, _token);
                }
                else
                {
                    AddFolderToTree(importFolder);
                }
                return _newTreeNodes;
            });
        }

        private void AddFolderToTree(ImportFolderDTO importFolder)
        {
            var rootImportFolder = _rootNode;
            // The root path length, for example 7 for C:\Dest, is passed to GetParents with the
            // group's directory.
            int path_length = rootImportFolder.Directory.FullName.Length;
            var parents = importFolder.DirectoryInfo.GetParents(path_length);

            // The loop walks down from the root one popped directory per level. It reuses a child
            // whose full path matches and otherwise creates one, so groups with shared ancestors
            // share nodes.
            while (parents.HasItems())
            {
                var parent = parents.Pop();
                var child = rootImportFolder.GetChildren().FirstOrDefault(x => x.Directory.FullPathEqualTo(parent));
                if (child == null)
                {
                    var equilantModelFolder = SearchModelHelper.FindFolderModel(_destinationFolder, parent);
                    // A new node keeps the matching model folder and its DBFolder when one exists
                    // for that directory; otherwise both stay null.
                    child = new FolderTreeNodeDTO(parent, equilantModelFolder?.DBFolder)
                    {
                        Name = parent.Name,
                        RelativePath = new DBCoreWinWrapper.OSPath(parent.GetRelativePath()),
                        FolderModel = equilantModelFolder
                    };
                    rootImportFolder.AddChild(child);

                    // Only a node with no model folder whose parent node has a RefFolder is
                    // collected.
                    if (equilantModelFolder == null && child.Parent.RefFolder != null)
                    {
                        _newTreeNodes.Add(child);
                    }
                }

                rootImportFolder = child;
            }

            // After the loop the cursor is the node for the group's own directory, and that node
            // takes the images.
            rootImportFolder.Images = importFolder.ImagesData;
        }
    }
}
