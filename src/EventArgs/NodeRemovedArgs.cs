/*
 * Reports a removed catalog node, with a flag telling handlers whether image counts should be
 * refreshed too.
 */
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Core.EventArgs
{
    public class NodeRemovedArgs
    {
        public CatalogNodeModel Node { get; }

        public bool RefreshImagesCount { get; }

        public NodeRemovedArgs(CatalogNodeModel node, bool refreshImagesCount)
        {
            Node = node;
            RefreshImagesCount = refreshImagesCount;
        }
    }
}
