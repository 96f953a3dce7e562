/*
 * Builds a node's id by following Parent links up to the root and prepending each node's numeric
 * type followed by its Id, so the root's part comes first.
 */
using System.Collections.Concurrent;
using Common.Infrastructure.Enums;

namespace Sydalin.DAM.Core.Models.Nodes
{
    public static class NodeIdGenerator
    {
        public static string GetId(CatalogNodeModel nodeModel)
        {
            var id = string.Empty;

            while (nodeModel != null)
            {
                id = CreateId(nodeModel.NodeType, nodeModel.Id) + id;
                nodeModel = nodeModel.Parent;
            }

            return id;
        }

        private static string CreateId(NodeTypeEnum nodeType, long id)
        {
            return ((int)nodeType).ToString() + id;
        }
    }
}
