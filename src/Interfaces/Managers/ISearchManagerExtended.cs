/*
 * Internal extension of ISearchManager that sets a list of images as the results of a query and
 * selects a catalog node.
 */
using System.Collections.Generic;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Core.Interfaces.Managers
{
    internal interface ISearchManagerExtended : ISearchManager
    {
        void SetImagesAsSearchResult(string query, List<IDAMImageModel> images);
        void SelectCatalogNode(CatalogNodeModel node);
    }
}
