/*
 * Test double for a catalog node: a filter-type node with a fixed Id of -1, a caller-supplied name
 * and no images filter. Each instance registers itself with its parent when constructed. Only
 * image binding works, through the base class's AddChildImageModels; node creation, cache removal,
 * shortcuts, unbinding and renaming all throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DBCoreWinWrapper;
using Common.Infrastructure.Enums;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Filtering;
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Tests.Models
{
    public class MockCatalogNodeModel : CatalogNodeModel
    {
        /// <summary>
        /// Every instance reports the same Id, so tests cannot tell mock nodes apart by Id.
        /// </summary>
        public override long Id => -1;
        private string _nodeName;

        public override string Name => _nodeName;

        public override NodeTypeEnum NodeType => NodeTypeEnum.Filter;

        public override CatalogNodeImagesFilter ImagesFilter => null;

        protected override bool ShowChildImages => true;

        public MockCatalogNodeModel(string name, CatalogNodeModel parent, INodeManager nodeManager) : base(parent, nodeManager)
        {
            _nodeName = name;
            // The name is set before this call, so the parent already sees it; a null parent makes
            // the node a root and skips registration.
            parent?.AddChild(this);
        }

        public override Task BindImagesToNodeAsync(List<IDAMImageModel> images)
        {
            AddChildImageModels(images, true);

            // The binding finishes synchronously, so the returned task is already complete.
            return Task.CompletedTask;
        }

        public override void CreateChildNode()
        {
            throw new NotSupportedException();
        }

        public override void RemoveFromCache()
        {
            throw new NotSupportedException();
        }

        public override void AddToShortcuts(DBFavoriteAliasWrapper alias)
        {
            throw new NotSupportedException();
        }

        public override void RemoveFromShortcuts()
        {
            throw new NotSupportedException();
        }

        public override void UnbindImagesFromNode(List<IDAMImageModel> images)
        {
            throw new NotSupportedException();
        }

        protected override Task<bool> CreateRenameTask(string newName)
        {
            throw new NotSupportedException();
        }
    }
}
