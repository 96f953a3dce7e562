/*
 * Runs an image import. Organize shows a progress view, and StartImport lists the source files,
 * checks free space and builds a lazy sequence of supported images with metadata. It then hands
 * that sequence to a subclass's OrganizeInFileSystem to decide where the files go. Subclasses call
 * CreateImageData to copy or move each file and CreateModels to save the resulting folders as
 * nodes and run their import actions in parallel. Every step shares one token and one progress
 * reporter.
 */
using Sydalin.DAM.Core.Comparers;
using Sydalin.DAM.Core.Converters;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Enumerators;
using Sydalin.DAM.Core.Helpers;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models.Import.DataModels;
using Sydalin.DAM.Core.Models.Import.Helpers;
using Sydalin.DAM.Core.Models.Import.ImportActions;
using Sydalin.DAM.Core.Models.Import.Progress;
using Sydalin.DAM.Core.Models.Nodes;
using Common.Core.Interfaces;
using Common.Files.Helpers;
using Common.Infrastructure.DataModels;
using Common.Infrastructure.DataModels.Abstract;
using Common.Infrastructure.Events.UIEvents;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Logics.Loggers;
using Common.Localizer.Helpers;
using DBCoreWinWrapper;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DirectoryInfoExtensions = Common.Core.Extensions.FileSystemInfoExtensions;
using SupportedFormatsHelper = Common.Files.Helpers.ImageFileTypes;

namespace Sydalin.DAM.Core.Models.Import.FolderStructureOrganizers
{
    public abstract class BaseFolderStructureOrganizer : IFolderStructureOrganizer
    {
        #region Fields
        
        private readonly IExifLoader _exifLoader;
        protected IImportImageAction ImageAction { get; }
        
        private readonly bool _includeSubfolders;
        
        protected readonly INodeManager NodeManager;

        private readonly IEventAggregator _eventAggregator;
        
        /// <summary>
        /// Holds the deferred query built in StartImport; no metadata is read until a subclass
        /// enumerates it.
        /// </summary>
        private IEnumerable<ImageMetadata> _sourceImages;
        
        private int _totalFilesCount;
        /// <summary>
        /// Passed to ImportTreeCreator and NodeManager, so every stage advances the one progress
        /// object shown by ShowProgress.
        /// </summary>
        protected readonly ProgressReporter ProgressReporter;
        private readonly ProgressInfo _progress;

        /// <summary>
        /// DirectoryInfo has no value equality of its own, so subclasses group files by folder
        /// through this comparer.
        /// </summary>
        protected IEqualityComparer<DirectoryInfo> DirsComparer { get; }
        protected CancellationToken Token { get; }

        #endregion
        
        #region Constructors 

        protected BaseFolderStructureOrganizer(IExifLoader exifLoader, IImportImageAction imageAction, bool includeSubfolders, INodeManager nodeManager)
        {
            _exifLoader = exifLoader;
            ImageAction = imageAction;
            NodeManager = nodeManager;
            _includeSubfolders = includeSubfolders;

            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            Token = cancellationTokenSource.Token;

            _progress = new BlockingProgressInfo(FolderImporter.CreatingImageGalleryText);
            ProgressReporter = new ImportProgressReporter(_progress);
            
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            DirsComparer = new FileSystemInfoEqualityComparer<DirectoryInfo>();
        }
 
        #endregion

        #region Public Methods

        public void Organize(string sourcePath, FolderNodeModel destinationFolder)
        {
            // A missing destination ends the call before any progress view is shown or any file is
            // touched.
            DirectoryInfo destinationDirectoryInfo = new DirectoryInfo(destinationFolder.Path);
            if (!destinationDirectoryInfo.Exists)
            {
                return;
            }

            // Hide is in a finally, so the progress view is removed even when StartImport throws.
            ShowProgress();
            
            try
            {
                var sourceDirectoryInfo = new DirectoryInfo(sourcePath);
                StartImport(sourceDirectoryInfo, destinationDirectoryInfo, destinationFolder);
            }
            finally
            {
                HideProgress();
            }
        }

        #endregion

        #region Protected Methods

        protected abstract void OrganizeInFileSystem(IEnumerable<ImageMetadata> sourceImages, DirectoryInfo source, DirectoryInfo destination, FolderNodeModel destinationFolder);

        #endregion

        #region Private Methods

        private void StartImport(DirectoryInfo sourceDir, DirectoryInfo destinationDir, FolderNodeModel destinationFolder)
        {
            // Cancellation from any step below ends the import quietly in the matching catch.
            // Other exceptions reach Organize, whose finally still hides progress.
            try
            {
                var files = new List<FileInfo>();
                
                // Lists files recursively when subfolders are included, otherwise only the files
                // directly in the source folder.
                var enumerator = _includeSubfolders
                    ? DirectoryInfoExtensions.EnumerateAllFiles(sourceDir)
                    : sourceDir.EnumerateFiles();

                try
                {
                    // Files are listed lazily, so I/O errors surface in this loop. They are logged
                    // and the files found so far are still imported, while cancellation is
                    // rethrown.
                    foreach (var file in enumerator)
                    {
                        Token.ThrowIfCancellationRequested();
                        files.Add(file);
                    }
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    Log.Error($"Enumerate files exception: {ex}");
                }

                // Nothing is imported when the destination lacks room for the collected files.
                if (FreeSpaceValidator.ValidateFreeSpace(destinationDir, files, TranslatorExtension.Translate("to copy these files")))
                {
                    this._totalFilesCount = files.Count;

                    // The total is twice the file count: WithProgressReporting below covers one
                    // pass over all files. For example, 50 files give a total of 100, with 50 left
                    // for the later stages that share the reporter.
                    ProgressReporter?.SetTotalCount(this._totalFilesCount * 2);

                    // Every file counts toward progress before filtering. Unsupported files are
                    // dropped, the rest have metadata read and pass a second check, all lazily as
                    // OrganizeInFileSystem enumerates.
                    _sourceImages = files
                        .WithProgressReporting(ProgressReporter, Token)
                        .Where(SupportedFormatsHelper.IsFileSupported)
                        .Select(CreateImportImageData)
                        .Where(ImportHelper.IsFileSupported);
                    
                    OrganizeInFileSystem(_sourceImages, sourceDir, destinationDir, destinationFolder);
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Returns metadata for the copied or moved file with the original attributes and size, or
        /// null when the action returns null. Every caller filters out the nulls.
        /// </summary>
        protected ImageMetadata CreateImageData(ImageMetadata imageDataModel, DirectoryInfo directoryInfo)
        {
            var copiedFileInfo = ImageAction.Execute(imageDataModel.FileInfo, directoryInfo);

            return copiedFileInfo != null
                ? new ImageMetadata(imageDataModel.Attributes, copiedFileInfo, imageDataModel.Width, imageDataModel.Height)
                : null;
        }
        
        protected void CreateModels(FolderNodeModel destinationFolder, IEnumerable<ImportFolderDTO> groupedImages, DirectoryInfo destinationDirectory)
        {
            var newTreeCreator = new ImportTreeCreator(destinationDirectory, destinationFolder, NodeManager, ProgressReporter, Token);

            // Grouping by the node itself keeps one entry per distinct node object, since nodes
            // use reference equality. CreateRootNode then wraps each entry in a new root as the
            // loop reaches it.
            var childTreeNodes = newTreeCreator.CreateNewTreeNodes(groupedImages)
                                               .GroupBy(x => x)
                                               .Select(x => CreateRootNode(x.Key));
            
            var volume = NodeManager.PathManager.GetVolumeModelForPath(destinationDirectory.FullName);
            
            var actions = new List<Action>();
            
            foreach (var node in childTreeNodes)
            {
                NodeManager.SaveToDBAndFetchTree(node, volume.DBVolume);

                // Falls back to the destination folder when the saved root carries no folder
                // model.
                FolderNodeModel folderNodeModel = (node.FolderModel ?? destinationFolder);
                
                var folders = this.GetFolderImportModels(folderNodeModel, node);
                // Actions from all roots are collected first, so they run together only after
                // every tree is saved.
                actions.AddRange(folders.SelectMany(x => x.ImportActions));
            }
            
            // Runs the actions concurrently in no set order. A cancelled token raises
            // OperationCanceledException, which StartImport's catch absorbs; failures inside
            // actions come back as an AggregateException.
            Parallel.Invoke(new ParallelOptions{ CancellationToken = Token }, actions.ToArray());
            
            NodeManager.RaiseNodesChanged();
        }
        
        /// <summary>
        /// Requires childNode.Parent to be set. The root takes that parent's directory and database
        /// folder, and AddChild repoints childNode.Parent to the root.
        /// </summary>
        private FolderTreeNodeDTO CreateRootNode(FolderTreeNodeDTO childNode)
        {
            var root = new FolderTreeNodeDTO(childNode.Parent.Directory, childNode.Parent.RefFolder);
            root.AddChild(childNode);

            return root;
        }
        
        private List<FolderImportProgressDTO> GetFolderImportModels(FolderNodeModel destinationFolder, FolderTreeNodeDTO tree)
        {
            var result = new List<FolderImportProgressDTO>();
            
            foreach (var newChild in tree.GetChildren())
            {
                // Looks under destinationFolder for the model of the child's parent directory, and
                // uses destinationFolder itself when none is found.
                var parentFolderModel = (SearchModelHelper.FindFolderModel(destinationFolder, newChild.Directory.Parent)) 
                                 ?? destinationFolder;

                result.Add(CreateModels(parentFolderModel, newChild)); 
            }

            return result;
        }
        
        private FolderImportProgressDTO CreateModels(FolderNodeModel destinationFolder, FolderTreeNodeDTO newChild)
        {
            var relativePath = newChild.RelativePath.WinPath;

            // A node without images still gets a folder model, with an empty image list.
            var images = newChild.Images ?? new List<ImageMetadata>();
            var param = new AddFolderParameters(relativePath, destinationFolder, images, true, false, false, true);
            
            return NodeManager.CreateFolderModels(newChild, param, ProgressReporter, Token);
        }
        
        private ImageMetadata CreateImportImageData(FileInfo fileInfo) => ExivAttributesHelper.GetImageMetadataDTO(_exifLoader, fileInfo);

        
        
        #region Progress
        
        private void ShowProgress()
        {
            _eventAggregator.GetEvent<ShowProgress>().Publish(_progress);
        }
        
        private void HideProgress()
        {
            _eventAggregator.GetEvent<HideProgress>().Publish();
        }
        
        #endregion
        
        #endregion
    }
}
