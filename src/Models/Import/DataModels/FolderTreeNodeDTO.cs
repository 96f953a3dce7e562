/*
 * Holds one folder of an import tree: its directory on disk, an optional database folder, the
 * images to add and links to its parent and children. Children should be added through AddChild,
 * which also sets the child's Parent. No child list exists until the first child arrives, and
 * until then both child views return an empty sequence.
 */
using Common.Infrastructure.Extensions;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.Models.Nodes;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Sydalin.DAM.Core.Models.Import.DataModels
{
    public class FolderTreeNodeDTO : IFolderTreeNode
    {
        private List<FolderTreeNodeDTO> _children;

        public bool IsInitialized { get; set; }
        
        public List<long> ExistingFolderIds { get; } = new List<long>();
        public IEnumerable<ImageMetadata> Images { get; set; }
        public DBPathWrapper Path { get; set; }
        public DBRefFolderWrapper RefFolder { get; set; }
        
        public IEnumerable<IFolderTreeNode> Children => _children ?? Enumerable.Empty<IFolderTreeNode>();
        public DirectoryInfo Directory { get; set; }
        public OSPath RelativePath { get; set; }
        public string Name { get; set; }
        public IFolderTreeNode Parent { get; set; }
        
        public FolderNodeModel FolderModel { get; set; }
        
        public FolderTreeNodeDTO(DirectoryInfo directoryInfo, DBRefFolderWrapper dbFolder = null, IFolderTreeNode parent = null)
        {
            Directory = directoryInfo.OrThrowIfNull(nameof(directoryInfo));
            RefFolder = dbFolder;
            Path = new DBPathWrapper();
            
            Parent = parent;
            _children = null;
        }
        
        public IEnumerable<FolderTreeNodeDTO> GetChildren() => _children ?? Enumerable.Empty<FolderTreeNodeDTO>();

        public void AddChild(FolderTreeNodeDTO child)
        {
            if (_children == null)
            {
                _children = new List<FolderTreeNodeDTO>();
            }
            
            _children.Add(child);
            // This overwrites any earlier Parent while the old parent still lists the child.
            // CreateRootNode in the organizers uses this to hang a node under a fresh root.
            child.Parent = this;
        }
    }
}
