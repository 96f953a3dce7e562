/*
 * Holds the command mediators for catalog tree operations. These cover creating and updating
 * collections, adding and removing reference folders, selecting nodes, creating, locating and
 * deleting subfolders, importing images, and going to a folder or day node. Each mediator is
 * created on the first read of its property and reused afterwards, so code that registers a
 * handler and code that invokes the command work on the same object. The generic argument of each
 * ParametricCommandMediator fixes the type of value passed when the command runs.
 */
using System.Collections.Generic;
using Common.Infrastructure.Mediators.Base;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Nodes;

namespace Sydalin.DAM.Core.Mediators
{
    /// <summary>
    /// The protected setters let a subclass replace any mediator. Setting one to null makes the
    /// next read create a fresh mediator.
    /// </summary>
    public class NodeCommandManager
    {
        private ParametricCommandMediator<CreateCollectionParameters> _createCollection;
        private ParametricCommandMediator<FolderNodeModel> _addRefFolder;
        private ParametricCommandMediator<string> _addRefFolderByPath;
        private CommandMediator _removeRefFolder;
        private ParametricCommandMediator<CatalogNodeModel> _selectNode;
        private ParametricCommandMediator<DBFilterWrapper> _updateCollection;
        private ParametricCommandMediator<IEnumerable<IDAMImageModel>> _removeFromCollection;
        private ParametricCommandMediator<IEnumerable<IDAMImageModel>> _removeFromOpenedImages;
        private ParametricCommandMediator<FolderNodeModel> _createSubFolder;
        private ParametricCommandMediator<FolderNodeModel> _locateFolder;
        /// <summary>
        /// Backs the DeleteSubfolderForever property, so the field and property names differ.
        /// </summary>
        private ParametricCommandMediator<FolderNodeModel> _deleteFolderForever;
        private ParametricCommandMediator<FolderNodeModel> _importImages;
        private CommandMediator _goToFolder;
        private CommandMediator _goToDayNode;

        #region Commands

        public ParametricCommandMediator<CreateCollectionParameters> CreateCollection
        {
            get => _createCollection ?? (_createCollection = new ParametricCommandMediator<CreateCollectionParameters>());
            protected set => _createCollection = value;
        }

        public ParametricCommandMediator<FolderNodeModel> AddRefFolder
        {
            get => _addRefFolder ?? (_addRefFolder = new ParametricCommandMediator<FolderNodeModel>());
            protected set => _addRefFolder = value;
        }

        /// <summary>
        /// Adds a reference folder from a path string rather than from a FolderNodeModel.
        /// </summary>
        public ParametricCommandMediator<string> AddRefFolderByPath
        {
            get => _addRefFolderByPath ?? (_addRefFolderByPath = new ParametricCommandMediator<string>());
            protected set => _addRefFolderByPath = value;
        }

        /// <summary>
        /// Takes no parameter, unlike AddRefFolder, which receives the folder model.
        /// </summary>
        public CommandMediator RemoveRefFolder
        {
            get => _removeRefFolder ?? (_removeRefFolder = new CommandMediator());
            protected set => _removeRefFolder = value;
        }

        public ParametricCommandMediator<FolderNodeModel> CreateSubFolder
        {
            get => _createSubFolder ?? (_createSubFolder = new ParametricCommandMediator<FolderNodeModel>());
            protected set => _createSubFolder = value;
        }

        public ParametricCommandMediator<DBFilterWrapper> UpdateCollection
        {
            get => _updateCollection ?? (_updateCollection = new ParametricCommandMediator<DBFilterWrapper>());
            protected set => _updateCollection = value;
        }

        /// <summary>
        /// This and the opened-images removal both take a sequence, so one invocation can carry
        /// several images.
        /// </summary>
        public ParametricCommandMediator<IEnumerable<IDAMImageModel>> RemoveFromCollection
        {
            get => _removeFromCollection ?? (_removeFromCollection = new ParametricCommandMediator<IEnumerable<IDAMImageModel>>());
            protected set => _removeFromCollection = value;
        }

        public ParametricCommandMediator<IEnumerable<IDAMImageModel>> RemoveFromOpenedImages
        {
            get => _removeFromOpenedImages ?? (_removeFromOpenedImages = new ParametricCommandMediator<IEnumerable<IDAMImageModel>>());
            protected set => _removeFromOpenedImages = value;
        }

        public ParametricCommandMediator<CatalogNodeModel> SelectNode
        {
            get => _selectNode ?? (_selectNode = new ParametricCommandMediator<CatalogNodeModel>());
            protected set => _selectNode = value;
        }

        public ParametricCommandMediator<FolderNodeModel> LocateFolder
        {
            get => _locateFolder ?? (_locateFolder = new ParametricCommandMediator<FolderNodeModel>());
            protected set => _locateFolder = value;
        }

        public ParametricCommandMediator<FolderNodeModel> DeleteSubfolderForever
        {
            get => _deleteFolderForever ?? (_deleteFolderForever = new ParametricCommandMediator<FolderNodeModel>());
            protected set => _deleteFolderForever = value;
        }

        public ParametricCommandMediator<FolderNodeModel> ImportImages
        {
            get => _importImages ?? (_importImages = new ParametricCommandMediator<FolderNodeModel>());
            protected set => _importImages = value;
        }

        public CommandMediator GoToFolder
        {
            get => _goToFolder ?? (_goToFolder = new CommandMediator());
            protected set => _goToFolder = value;
        }

        public CommandMediator GoToDayNode
        {
            get => _goToDayNode ?? (_goToDayNode = new CommandMediator());
            protected set => _goToDayNode = value;
        }

        #endregion
    }
}
