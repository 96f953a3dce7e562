/*
 * Gives the rest of the application one entry point to the catalog database. Each public method
 * wraps its arguments in a DBOperation object and passes it to EnqueueAsync or EnqueueSync, which
 * call the operation's Execute against the shared DBContext. The TaskManager built in the
 * constructor is set up for a single resident thread, so operations run in turn against one
 * context. Methods ending in Sync, and many without a suffix, block the caller on the task's
 * Result. Async methods return the task. Several void methods only queue work and return at once.
 * ChangeCatalog also notifies the DAMController once the new catalog is open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Common.Core;
using Common.Core.DataModels.History;
using Common.Core.Diagnostics;
using Common.Core.Extensions.Support;
using Common.Core.Managers;
using Common.Core.Tasks;
using Common.Core.Tasks.Waitable;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models;
using Sydalin.DAM.Core.Models.Import.DataModels;
using Sydalin.DAM.Core.Models.Nodes;
using Sydalin.DAM.Core.Operations;
using Sydalin.DAM.Core.Operations.Collections;
using Sydalin.DAM.Core.Operations.Folders;
using Sydalin.DAM.Core.Operations.ImageAttributes;
using Sydalin.DAM.Core.Operations.Images;
using Sydalin.DAM.Core.Operations.Normalize;
using Sydalin.DAM.Core.Operations.Paths;
using Sydalin.DAM.Core.Operations.Previews;
using Sydalin.DAM.Core.Operations.Resources;
using Sydalin.DAM.Core.Operations.Shortcuts;
using Sydalin.DAM.Core.Operations.SmartFilters;
using Sydalin.DAM.Core.Operations.States;
using Sydalin.DAM.Core.Operations.Volumes;
using DBCoreWinWrapper;
using Unity;
using DefaultSmartFiltersEnum = Sydalin.DAM.Core.Enums.DefaultSmartFiltersEnum;

namespace Sydalin.DAM.Core.Managers
{
    public class DBManager : IDBManager, IDisposable
    {
        /// <summary>
        /// Unity uses this constructor to resolve the manager. Both dependencies are rejected if
        /// null before the queue is built.
        /// </summary>
        [InjectionConstructor]
        public DBManager(DAMController damController, DBContext dbContext)
        {
            _damController = damController.OrThrowIfNull(nameof(damController));
            _dbContext = dbContext.OrThrowIfNull(nameof(dbContext));

            // Both MaxThreadsCount and ResidentThreadsCount are 1, at the highest task priority,
            // so every DBOperation is meant to execute on the same kept-alive thread and never in
            // parallel with another against _dbContext.
            TasksManagerSettings tasksManagerSettings = new TasksManagerSettings
            {
                MaxThreadsCount = 1,
                ResidentThreadsCount = 1,
                TaskPriority = PriorityEnum.Highest
            };

            _dbTaskManager = new TaskManager(tasksManagerSettings.ToSingleItemList());
            // This call comes only after _dbTaskManager is assigned, because
            // RestartQueueProcessing works through that field. ChangeCatalog hands the same method
            // to OpenCatalogOperation as a delegate.
            RestartQueueProcessing();
        }

        public OpenCatalogResult LoadInitialCatalog(String catalogFilePath, String previewCatalogFilePath)
        {
            OpenInitialCatalogOperation operation = new OpenInitialCatalogOperation(catalogFilePath, previewCatalogFilePath);
            // Blocks until the open finishes. Unlike ChangeCatalog, this passes no restart
            // delegate and raises no catalog-changed notification.
            return EnqueueSync(operation, SubPriorityEnum.BackgroundOperation);
        }

        public OpenCatalogResult ChangeCatalog(String catalogFilePath, String previewCatalogFilePath)
        {
            // The operation receives RestartQueueProcessing as a delegate, so restarting the queue
            // around the switch is left to the operation itself.
            OpenCatalogOperation operation = new OpenCatalogOperation(catalogFilePath, previewCatalogFilePath, RestartQueueProcessing);
            OpenCatalogResult result = EnqueueSync(operation, SubPriorityEnum.BackgroundOperation);
            // The notification is raised on the calling thread after the blocking open returns,
            // and only when IsCatalogOpened is true, so listeners never get the path of a catalog
            // that failed to open.
            if (result.IsCatalogOpened)
            {
                _damController.CatalogChangedInvoke(result.CatalogPath);
            }

            return result;
        }

        public Task<Boolean> GetIsSecondaryDBEmptyAsync()
        {
            return EnqueueAsync(new IsSecondaryDBEmptyOperation(), SubPriorityEnum.BackgroundOperation);
        }

        public void BackupCatalog(String backupToPath)
        {
            BackupCatalogOperation op = new BackupCatalogOperation(backupToPath);
            // The operation's result is discarded, but the call still blocks until the backup has
            // run on the queue thread.
            EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public void ClearDanglingRecords()
        {
            // The returned task is dropped. The caller gets control back as soon as the operation
            // is queued and never observes its result or any exception it throws.
            EnqueueAsync(new ClearAllDanglingRecordsOperation(), SubPriorityEnum.BackgroundOperation);
        }

        public Task<DBRefFolderWrapper> GetRootFolderAsync()
        {
            GetRootFolderOperation op = new GetRootFolderOperation();
            return EnqueueAsync(op, SubPriorityEnum.BackgroundOperation);
        }

        public Task<List<DBRefFolderWrapper>> GetAllRefFoldersAsync()
        {
            GetAllRefFoldersOperation op = new GetAllRefFoldersOperation();
            return EnqueueAsync(op, SubPriorityEnum.BackgroundOperation);
        }

        public Task<DBFilterWrapper> GetRootCollectionAsync()
        {
            GetRootCollectionOperation op = new GetRootCollectionOperation();
            return EnqueueAsync(op, SubPriorityEnum.BackgroundOperation);
        }

        public DBFolderWithPath AddFolderSync(String name, Int64 id, OSPath osPath,VolumeModel volume)
        {
            // volume.DBVolume is read here on the calling thread, so a null volume fails before
            // anything is queued. The operation takes osPath before id, the reverse of this
            // method's parameter order.
            AddFolderOperation op = new AddFolderOperation(name, osPath, id, volume.DBVolume);
            return EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public Boolean ChangeParentFolder(DBRefFolderWrapper dbFolder, DBRefFolderWrapper parentFolder)
        {
            ChangeParentFolderOperation op = new ChangeParentFolderOperation(dbFolder, parentFolder);
            // Blocks and returns whatever Boolean the operation reports for the re-parenting.
            return EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public DBFilterWrapper CreateCollectionSync(String name, Int64 id)
        {
            AddCollectionOperation op = new AddCollectionOperation(name, id);
            // Blocks until the collection record exists and returns its wrapper.
            return EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public Task<DBImportInformationWrapper> GetCurrentImportInfoAsync()
        {
            GetCurrentImportInfo op = new GetCurrentImportInfo();
            return EnqueueAsync(op, SubPriorityEnum.BackgroundOperation);
        }

        public IDBImageWrapper AddImageSync(AddNewImageArgs addImageArgs)
        {
            AddImageOperation op = new AddImageOperation(addImageArgs);
            // The blocking path uses AddImageOperation, while AddImageAsync uses the separate
            // AddImageOperationWaitable type for the same arguments.
            return EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public Task<IDBImageWrapper> AddImageAsync(AddNewImageArgs addImageArgs)
        {
            AddImageOperationWaitable op = new AddImageOperationWaitable(addImageArgs);
            return EnqueueAsync(op, SubPriorityEnum.BackgroundOperation);
        }

        public List<IDBImageWrapper> AddImagesToFolder(List<AddNewImageArgs> args, DBRefFolderWrapper refFolder, DBPathWrapper dbPath)
        {
            AddImagesOperation op = new AddImagesOperation(args, refFolder, dbPath);
            // The whole batch goes in as one operation. Because the queue runs one operation at a
            // time, no other database call runs between the individual inserts.
            return EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public Task<Boolean> AddImageToCollectionAsync(IDBImageWrapper dbImage, DBFilterWrapper collection)
        {
            AddImageToCollectionOperation op = new AddImageToCollectionOperation(dbImage, collection);
            return EnqueueAsync(op, SubPriorityEnum.BackgroundOperation);
        }

        public void RemoveImageFromCollection(IDBImageWrapper dbImage, DBFilterWrapper collection)
        {
            RemoveImageFromCollectionOperation op = new RemoveImageFromCollectionOperation(dbImage, collection);
            // Queued without waiting, as in ClearDanglingRecords, so removal may still be pending
            // when this returns.
            EnqueueAsync(op, SubPriorityEnum.BackgroundOperation);
        }

        public List<IDBImageWrapper> GetImagesSync(DBRefFolderWrapper parentFolder)
        {
            GetImagesOperation op = new GetImagesOperation(parentFolder);
            // Blocks and returns the image wrappers the operation finds under parentFolder.
            return EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public List<IDBImageWrapper> GetImagesForPathSync(DBPathWrapper path)
        {
            GetImagesForPathOperation op = new GetImagesForPathOperation(path);
            return EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public List<IDBImageWrapper> GetOpenedImagesForRootPathSync(OSPath rootFolderPath, Int64 volumeId)
        {
            GetOpenedImagesForRootPathOperation op = new GetOpenedImagesForRootPathOperation(rootFolderPath, volumeId);
            // Both the root path and the volume id are handed through unchanged; the call blocks
            // until the list is built.
            return EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public Task<IDBImageWrapper> GetImageAsync(String fullPath, FolderPathModel directoryPath)
        {
            GetImageOperation op = new GetImageOperation(fullPath, directoryPath);
            return EnqueueAsync(op, SubPriorityEnum.BackgroundOperation);
        }

        public List<IDBImageWrapper> GetCollectionImagesSync(DBFilterWrapper parent)
        {
            GetCollectionImagesOperation getImagesOperation = new GetCollectionImagesOperation(parent);
            // Blocks until the images of the given collection are read.
            return EnqueueSync(getImagesOperation, SubPriorityEnum.BackgroundOperation);
        }

        public Task<Boolean> GetChildCollectionsAsync(CollectionNodeModel collection)
        {
            // Only the node's DBCollection is passed on. Reading it here throws on a null node
            // before queuing.
            GetChildCollectionsOperation op = new GetChildCollectionsOperation(collection.DBCollection);
            return EnqueueAsync(op, SubPriorityEnum.BackgroundOperation);
        }

        public Task<List<DBSmartFilterWrapper>> GetChildSmartFiltersAsync(SmartFilterNodeModel smartFilter)
        {
            // As in GetChildCollectionsAsync, only the DB-level wrapper of the node is passed to
            // the operation.
            GetChildSmartFilterOperation op = new GetChildSmartFilterOperation(smartFilter.DBSmartFilter);
            return EnqueueAsync(op, SubPriorityEnum.BackgroundOperation);
        }

        public void RemoveFolder(DBRefFolderWrapper dbFolder, List<IDBImageWrapper> dbImages = null)
        {
            // dbImages defaults to null and is forwarded unchanged. The call is queued without
            // waiting, so the folder may still exist in the database when this returns.
            RemoveFolderOperation op = new RemoveFolderOperation(dbFolder, dbImages);
            EnqueueAsync(op, SubPriorityEnum.BackgroundOperation);
        }

        public DBRefFolderTreeWrapper RenameFolder(FolderNodeModel folderModel, DBVolumeWrapper newVolume, OSPath newName)
        {
            RenameFolderOperation op = new RenameFolderOperation(folderModel, newVolume, newName);
            // Blocks and returns the folder tree wrapper the rename operation produces for the new
            // volume and name.
            return EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public Boolean RenamePath(FolderPathModel folderPathModel, DBVolumeWrapper newVolume, OSPath newName)
        {
            RenamePathOperation op = new RenamePathOperation(folderPathModel, newVolume, newName);
            // Blocks; the Boolean comes from the operation's own success check.
            return EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public void RenameImage(IDAMImageModel imageModel, String newFileName)
        {
            RenameImageOperation op = new RenameImageOperation(imageModel, newFileName);
            // Waited for, so the record has the new name when the caller re-keys the image.
            EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public void RemoveCollection(DBFilterWrapper dbCollection)
        {
            RemoveCollectionOperation op = new RemoveCollectionOperation(dbCollection);
            // Queued without waiting, like the other removal calls that return void.
            EnqueueAsync(op, SubPriorityEnum.BackgroundOperation);
        }

        public void UpdateCollection(DBFilterWrapper dbCollection)
        {
            UpdateCollectionOperation op = new UpdateCollectionOperation(dbCollection);
            // Unlike RemoveCollection, the update is waited for before returning.
            EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }
        

        public Task<DBPathWrapper> GetPathAsync(Int64 id)
        {
            GetPathOperation op = new GetPathOperation(id);
            // The id is passed as given; the returned task completes with whatever path wrapper
            // the operation finds.
            return EnqueueAsync(op, SubPriorityEnum.BackgroundOperation);
        }

        public List<DBPathWrapper> GetAllPaths()
        {
            GetAllPathsOperation op = new GetAllPathsOperation();
            return EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public List<string> GetPaths()
        {
            GetPathsOperation getPathsOperation = new GetPathsOperation();
            return EnqueueSync(getPathsOperation, SubPriorityEnum.BackgroundOperation);
        }

        public void ClearDanglingPaths()
        {
            // Fire-and-forget, as in ClearDanglingRecords.
            EnqueueAsync(new ClearDanglingPathsOperation(), SubPriorityEnum.BackgroundOperation);
        }

        public void RemoveImages(List<IDBImageWrapper> dbImages)
        {
            // The null check runs before the operation is built, so a missing list is reported on
            // the caller's thread and not inside the queue. The removal itself blocks.
            dbImages.VerifyNotNull(nameof(dbImages));
            RemoveImagesOperation op = new RemoveImagesOperation(dbImages);
            EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public Task<IDBImageStateWrapper> CreateImageStateAsync(String guid, String name, String data, String hash, Boolean isOriginal, String cropInfo,
            Int64 imageOrientation)
        {
            // Only guid is checked. The other strings and the orientation go to the operation as
            // given, and null is passed for the resource list because this overload has no
            // resource names.
            guid.VerifyNotNull(nameof(guid));

            CreateImageStateOperation op = new CreateImageStateOperation(guid, name, data, hash, isOriginal, cropInfo, imageOrientation, null);
            return EnqueueAsync(op, SubPriorityEnum.BackgroundOperation);
        }

        public Task<IDBImageStateWrapper> CreateImageStateAsync(HistoryStepInfo step)
        {
            step.VerifyNotNull(nameof(step));

            // Duplicate cached file names are collapsed and the original file's own name is left
            // out. For example, CachedFilesNames [a, b, a, orig] with OriginalFileName orig gives
            // [a, b].
            List<String> resourceNames = step.Resources.CachedFilesNames.Distinct().Where(name => name != step.Resources.OriginalFileName).ToList();
            // ImageOrientation is cast to Int32 and each remaining name is wrapped in an OSPath
            // before the operation is queued.
            CreateImageStateOperation op = new CreateImageStateOperation(step.Guid, step.StepName, step.StepInfo, step.Hash, step.IsOriginal, step.SerializedCropNode,
                (Int32)step.ImageOrientation, resourceNames.Select(x => new OSPath(x)).ToList());
            return EnqueueAsync(op, SubPriorityEnum.BackgroundOperation);
        }

        public List<IDBImageStateWrapper> CreateImageStates(List<HistoryStepInfo> steps)
        {
            // Builds one DBImageStateData per step, in the same order as steps, then inserts them
            // all with a single blocking operation. An empty list still queues an operation with
            // no data, while a null list throws on steps.Count before anything is queued.
            List<IDBImageStateData> dataList = new List<IDBImageStateData>();
            for (Int32 i = 0; i < steps.Count; i++)
            {
                HistoryStepInfo step = steps[i];
                // Uses the same filtering as the single-step overload: distinct names, the
                // original file excluded, each converted to an OSPath.
                List<OSPath> resourceNames = step.Resources.CachedFilesNames.Distinct().Where(name => name != step.Resources.OriginalFileName)
                    .Select(path => new OSPath(path)).ToList();
                DBImageStateData dbImageStateData = new DBImageStateData
                {
                    Guid = step.Guid,
                    Name = step.StepName,
                    Data = step.StepInfo,
                    Hash = step.Hash,
                    IsOriginal = step.IsOriginal,
                    CropInfo = step.SerializedCropNode,
                    ImageOrientation = (Int32)step.ImageOrientation,
                    ResourcesNames = resourceNames
                };
                dataList.Add(dbImageStateData);
            }

            CreateImageStatesOperation op = new CreateImageStatesOperation(dataList);
            return EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public void SetImageStates(IDAMImageModel image, List<IDBImageStateWrapper> states)
        {
            image.VerifyNotNull(nameof(image));
            states.VerifyNotNull(nameof(states));

            SetImageStatesOperation setImageStatesOperation = new SetImageStatesOperation(image.DBImage, states);
            // image.DBImage is read on the calling thread. The write is queued without waiting.
            EnqueueAsync(setImageStatesOperation, SubPriorityEnum.BackgroundOperation);
        }

        public void SetImagesStates(List<IDAMImageModel> images)
        {
            images.VerifyNotNull(nameof(images));
            SetImagesStatesOperation op = new SetImagesStatesOperation(images);
            // This is the batch counterpart of SetImageStates, but it blocks until the operation
            // has run.
            EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public void SetImageCurrentState(IDBImageStateWrapper state, IDAMImageModel image)
        {
            state.VerifyNotNull(nameof(state));
            image.VerifyNotNull(nameof(image));
            SetImageCurrentStateOperation op = new SetImageCurrentStateOperation(image.DBImage, state);
            // Both arguments are checked before queuing; the state change itself is not waited
            // for.
            EnqueueAsync(op, SubPriorityEnum.BackgroundOperation);
        }

        public async Task<Boolean> SetImagesStatesWithCurrentAsync(IDAMImageModel[] images)
        {
            images.VerifyNotNull(nameof(images));

            // Collects one DTO per image before any database write is queued, so the batch is
            // built from the states as read at this point.
            List<SetImageStatesDTO> setImageStatesDTO = new List<SetImageStatesDTO>();
            foreach (IDAMImageModel image in images)
            {
                // Each image's states are awaited in turn, so N images mean N sequential reads
                // before the single write operation.
                List<IDBImageStateWrapper> statesWrapper = await image.GetImageStatesAsync();
                // The current state is stored as its position in the list. For example, states
                // [s0, s1, s2] with CurrentState s1 gives 1. A current state that is not in the
                // list gives -1 from List.IndexOf.
                SetImageStatesDTO newSetImageStates = new SetImageStatesDTO(image.DBImage, statesWrapper, statesWrapper.IndexOf(image.CurrentState));
                setImageStatesDTO.Add(newSetImageStates);
            }
            SetImagesStatesWithCurrentOperation setImageOp = new SetImagesStatesWithCurrentOperation(setImageStatesDTO);

            // Awaited with ConfigureAwait(false), so the rest of the method does not need to
            // resume on the caller's context.
            return await EnqueueAsync(setImageOp, SubPriorityEnum.BackgroundOperation).ConfigureAwait(false);
        }

        public Task<List<IDBImageStateWrapper>> GetImageStatesAsync(IDAMImageModel image)
        {
            image.VerifyNotNull(nameof(image));

            GetImageStatesOperation op = new GetImageStatesOperation(image.DBImage);
            return EnqueueAsync(op, SubPriorityEnum.BackgroundOperation);
        }

        public Task<IDBImageStateWrapper> GetCurrentImageStateAsync(IDAMImageModel image)
        {
            image.VerifyNotNull(nameof(image));

            GetCurrentImageStateOperation op = new GetCurrentImageStateOperation(image.DBImage);
            return EnqueueAsync(op, SubPriorityEnum.BackgroundOperation);
        }

        public async Task<Boolean> SetCurrentImagesStateAsync(List<IDAMImageModel> images)
        {
            images.VerifyNotNull(nameof(images));

            SetCurrentImagesStateOperation op = new SetCurrentImagesStateOperation(images);

            // The operation's own result is a Task<Boolean>, so EnqueueAsync yields a task of a
            // task. This first await waits for the operation to run on the queue and hands back
            // the inner task. The next line then waits for that inner task's result.
            Task<Boolean> innerResult = await EnqueueAsync(op, SubPriorityEnum.BackgroundOperation).ConfigureAwait(false);
            return await innerResult.ConfigureAwait(false);
        }

        public void FetchImageAttributes(IDBImageWrapper dbImage)
        {
            dbImage.VerifyNotNull(nameof(dbImage));

            FetchImageAttributesOperation op = new FetchImageAttributesOperation(dbImage);
            // Blocks until the attributes of the single image have been fetched.
            EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public void FetchImagesAttributes(List<IDBImageWrapper> dbImages)
        {
            dbImages.VerifyNotNull(nameof(dbImages));

            FetchImagesAttributesOperation op = new FetchImagesAttributesOperation(dbImages);
            // Same as FetchImageAttributes, but for the whole list in one queued operation.
            EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public void SetImageAttributes(IDBImageWrapper image, IDBUserImgAttribWrapper imageAttributes)
        {
            image.VerifyNotNull(nameof(image));
            imageAttributes.VerifyNotNull(nameof(imageAttributes));

            SetImageAttributesOperation setImageAttributesOperation = new SetImageAttributesOperation(image, imageAttributes);
            // Both arguments are checked on the caller's thread. The write is queued without
            // waiting.
            EnqueueAsync(setImageAttributesOperation, SubPriorityEnum.BackgroundOperation);
        }

        public void UpdateImagesAttributes(List<IDBUserImgAttribWrapper> imagesAttributes)
        {
            imagesAttributes.VerifyNotNull(nameof(imagesAttributes));

            UpdateImagesAttributesOperation updateOp = new UpdateImagesAttributesOperation(imagesAttributes);
            // Fire-and-forget batch update of attribute records.
            EnqueueAsync(updateOp, SubPriorityEnum.BackgroundOperation);
        }

        public void SetImagesAttributes<T>(List<IDBUserImgAttribWrapper> imagesAttributes, IAttributeValue<T> attribute)
        {
            imagesAttributes.VerifyNotNull(nameof(imagesAttributes));
            attribute.VerifyNotNull(nameof(attribute));

            SetImagesAttributesOperation<T> setOp = new SetImagesAttributesOperation<T>(imagesAttributes, attribute);
            // T only flows through to the operation. The call returns without waiting for the
            // attribute value to be written.
            EnqueueAsync(setOp, SubPriorityEnum.BackgroundOperation);
        }

        public void SetImagesAttributesSync<T>(List<IDBUserImgAttribWrapper> imagesAttributes, IAttributeValue<T> attribute)
        {
            imagesAttributes.VerifyNotNull(nameof(imagesAttributes));
            attribute.VerifyNotNull(nameof(attribute));

            SetImagesAttributesOperation<T> setOp = new SetImagesAttributesOperation<T>(imagesAttributes, attribute);
            // Same operation as SetImagesAttributes, but this path blocks until every attribute
            // record has been updated.
            EnqueueSync(setOp, SubPriorityEnum.BackgroundOperation);
        }

        public void ChangeImagesFolderSync(IReadOnlyCollection<IDAMImageModel> images, FolderPathModel destinationFolderPath)
        {
            // Validation is shared with ChangeImagesFolder, so argument errors are thrown here
            // before the queue is touched.
            ChangeImagesPathOperation operation = CreateChangeImagesPathOperation(images, destinationFolderPath);
            EnqueueSync(operation, SubPriorityEnum.BackgroundOperation);
        }

        public void ChangeImagesFolder(IReadOnlyCollection<IDAMImageModel> images, FolderPathModel destinationFolderPath)
        {
            ChangeImagesPathOperation operation = CreateChangeImagesPathOperation(images, destinationFolderPath);
            // Same operation as ChangeImagesFolderSync, but queued without waiting.
            EnqueueAsync(operation, SubPriorityEnum.BackgroundOperation);
        }

        public IDBImageWrapper CopyImage(IDAMImageModel image, String destFilePath, FolderNodeModel destinationFolder)
        {
            // All three arguments are checked before the copy is queued; the call then blocks and
            // returns the new image wrapper.
            image.VerifyNotNull(nameof(image));
            destFilePath.VerifyNotNull(nameof(destFilePath));
            destinationFolder.VerifyNotNull(nameof(destinationFolder));

            CopyImageOperation op = new CopyImageOperation(image, destFilePath, destinationFolder);
            return EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public Task<DBSmartFilterWrapper> GetSmartFilterAsync(DefaultSmartFiltersEnum type)
        {
            // The application's smart-filter enum is mapped to the wrapper library's enum first,
            // so an unmapped value throws on the caller's thread.
            GetSmartFilterByTypeOperation operation = new GetSmartFilterByTypeOperation(ConvertToCoreEnum(type));
            return EnqueueAsync(operation, SubPriorityEnum.BackgroundOperation);
        }

        public List<IDBImageWrapper> GetRecentlyAddedImagesSync(DBImageSelectWrapper query)
        {
            GetRecentlyAddedImagesOperation operation = new GetRecentlyAddedImagesOperation(query);
            // Blocks until the query has been run and the matching images returned.
            return EnqueueSync(operation, SubPriorityEnum.BackgroundOperation);
        }

        public void UpdateIsImagesInQuery(IReadOnlyCollection<IDAMImageModel> images, SmartFilterNodeModel smartFilterModel)
        {
            // Queued without waiting; the images and smart-filter model are passed as they are.
            UpdateIsImagesInQueryOperation op = new UpdateIsImagesInQueryOperation(images, smartFilterModel);
            EnqueueAsync(op, SubPriorityEnum.BackgroundOperation);
        }

        public Task<DBImageSelectWrapper> GetSmartFilterQueryAsync(DBSmartFilterWrapper smartFilter)
        {
            GetSmartFilterQueryOperation operation = new GetSmartFilterQueryOperation(smartFilter);
            return EnqueueAsync(operation, SubPriorityEnum.BackgroundOperation);
        }

        public void AddPreview(string fullPath, string previewId, string imageGuid, int width, int type, long fileSize)
        {
            // Queued without waiting at the usual BackgroundOperation sub-priority.
            AddPreviewOperation op = new AddPreviewOperation(fullPath, previewId, imageGuid, width, type, fileSize);
            EnqueueAsync(op, SubPriorityEnum.BackgroundOperation);
        }

        public void UpdatePreviewDate(string previewId)
        {
            UpdatePreviewDateOperation op = new UpdatePreviewDateOperation(previewId);
            // Preview date updates use SubPriorityEnum.Lowest instead of BackgroundOperation. So
            // do the preview size, oldest-preview and preview removal calls below.
            EnqueueAsync(op, SubPriorityEnum.Lowest);
        }

        public Int64 GetAllPreviewsSize()
        {
            AllPreviewsSizeOperation op = new AllPreviewsSizeOperation();
            // Blocks the caller even though the operation is queued at the Lowest sub-priority.
            return EnqueueSync(op, SubPriorityEnum.Lowest);
        }

        public List<DBPreviewWrapper> GetOldestPreview(Int32 countPreview)
        {
            GetOldestPreviewOperation op = new GetOldestPreviewOperation(countPreview);
            // countPreview is passed as is; the operation builds the returned list.
            return EnqueueSync(op, SubPriorityEnum.Lowest);
        }

        public void RemovePreview(DBPreviewWrapper dBPreviewWrapper)
        {
            RemovePreviewOperation op = new RemovePreviewOperation(dBPreviewWrapper);

            // Queued without waiting, at the Lowest sub-priority.
            EnqueueAsync(op, SubPriorityEnum.Lowest);
        }

        public Task<List<DBResourceWrapper>> GetResourcesByHistoryStateIDAsync(Int64 stateId)
        {
            GetResourcesByHistoryStateIDOperation op = new GetResourcesByHistoryStateIDOperation(stateId);
            // Asynchronous lookup by state id, while the next method takes a state wrapper and
            // blocks.
            return EnqueueAsync(op, SubPriorityEnum.BackgroundOperation);
        }

        public List<DBResourceWrapper> GetResourcesByHistoryState(IDBImageStateWrapper state)
        {
            GetResourcesByHistoryStateOperation op = new GetResourcesByHistoryStateOperation(state);
            return EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public DBResourceWrapper GetResourceByPath(String path)
        {
            GetResourceByPathOperation op = new GetResourceByPathOperation(path);
            return EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public Task<Boolean> BindStateWithResourcesFromBaseStateIDAsync(IDBImageStateWrapper state, Int64 baseStateId)
        {
            BindStateWithResourcesFromBaseStateIDOperation op = new BindStateWithResourcesFromBaseStateIDOperation(state, baseStateId);
            // Links the new state to the resources of the state with baseStateId; the returned
            // task completes with the operation's Boolean.
            return EnqueueAsync(op, SubPriorityEnum.BackgroundOperation);
        }

        public Boolean BindStateWithResources(IDBImageStateWrapper state, IEnumerable<OSPath> paths)
        {
            BindStateWithResourcesOperation op = new BindStateWithResourcesOperation(state, paths);
            // Blocks; paths is handed to the operation without being enumerated here.
            return EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public void RemoveResource(DBResourceWrapper resource)
        {
            RemoveResourceOperation op = new RemoveResourceOperation(resource);
            // Fire-and-forget removal of one resource record.
            EnqueueAsync(op, SubPriorityEnum.BackgroundOperation);
        }

        public List<DBResourceWrapper> GetDanglingResources()
        {
            GetDanglingResourcesOperation op = new GetDanglingResourcesOperation();
            // Blocks until the operation has collected the dangling resource records.
            return EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public void ClearDanglingResources()
        {
            // Queued without waiting, like the other ClearDangling methods except
            // ClearDanglingStates.
            EnqueueAsync(new ClearDanglingResourcesOperation(), SubPriorityEnum.BackgroundOperation);
        }

        public void ClearDanglingStates()
        {
            RemoveDanglingImageStatesOperation op = new RemoveDanglingImageStatesOperation();
            // The type argument names the Boolean result explicitly, and the result is then
            // discarded. Unlike the other ClearDangling methods, this one waits for the removal.
            EnqueueSync<Boolean>(op, SubPriorityEnum.BackgroundOperation);
        }

        public List<DBVolumeWrapper> GetVolumes()
        {
            GetVolumesOperation op = new GetVolumesOperation();
            return EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public DBVolumeWrapper AddVolume(String guid, String info)
        {
            AddVolumeOperation op = new AddVolumeOperation(guid, info);
            // Blocks and returns the wrapper of the volume just added.
            return EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public DBPathWrapper AddPath(OSPath relativePath, VolumeModel volume)
        {
            // Blocks until the path record exists.
            AddPathOperation op = new AddPathOperation(relativePath, volume);
            return EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public async Task<DBPathWrapper> AddPathAsync(OSPath relativePath, VolumeModel volume)
        {
            AddPathOperation op = new AddPathOperation(relativePath, volume);
            // Same AddPathOperation as AddPath, but awaited instead of blocked on.
            return await EnqueueAsync(op, SubPriorityEnum.BackgroundOperation);
        }

        public Int64 GetPathId(OSPath relativePath, VolumeModel volume)
        {
            GetPathIdOperation op = new GetPathIdOperation(relativePath, volume);
            // Blocks and returns the id the operation finds for the relative path on that volume.
            return EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public async Task<Int64> GetPathIdAsync(OSPath relativePath, VolumeModel volume)
        {
            GetPathIdOperation op = new GetPathIdOperation(relativePath, volume);
            // Asynchronous counterpart of GetPathId using the same operation.
            return await EnqueueAsync(op, SubPriorityEnum.BackgroundOperation);
        }

        public void SetImageMetadata(IDBImageWrapper image, DBExivImgAttribWrapper exivAttributes)
        {
            SetImageExivAttributesOperation op = new SetImageExivAttributesOperation(image, exivAttributes);
            // Queued without waiting at BackgroundOperation.
            EnqueueAsync(op, SubPriorityEnum.BackgroundOperation);
        }

        public void SetImagesMetadata(IEnumerable<SetImageExivDTO> imageExifs, SubPriorityEnum priority)
        {
            SetImagesExivAttributesOperation op = new SetImagesExivAttributesOperation(imageExifs);
            // Unlike most methods, the caller chooses the sub-priority for this batch metadata
            // write.
            EnqueueAsync(op, priority);
        }

        public void SaveAndFetchTree(IFolderTreeNode rootNode, DBVolumeWrapper volume)
        {
            SaveAndFetchTreeOperation op = new SaveAndFetchTreeOperation(rootNode, volume);
            // Blocks until the tree has been saved and fetched through the operation.
            EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public void ClearTree(FolderTreeNodeDTO rootNode)
        {
            RemoveFoldersOperation op = new RemoveFoldersOperation(rootNode);
            // Runs RemoveFoldersOperation on the given root node and blocks until it is done.
            EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public void AddFavoriteAlias(DBBaseEntity dbBaseEntity, DBFavoriteAliasWrapper favoriteAlias)
        {
            AddFavoriteAliasOperation op = new AddFavoriteAliasOperation(dbBaseEntity, favoriteAlias);
            // Blocks, while RemoveFavoriteAlias below only queues its work.
            EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public void RemoveFavoriteAlias(DBBaseEntity baseEntity, DBFavoriteAliasWrapper favoriteAlias)
        {
            RemoveFavoriteAliasOperation op = new RemoveFavoriteAliasOperation(favoriteAlias, baseEntity);
            // RemoveFavoriteAliasOperation takes the alias first and the entity second, the
            // reverse of this method's parameters.
            EnqueueAsync(op, SubPriorityEnum.BackgroundOperation);
        }

        public ICollection<DBFavoriteAliasWrapper> GetAllFavoriteAliases()
        {
            GetAllFavoriteAliasesOperation op = new GetAllFavoriteAliasesOperation();
            // Blocks and returns the collection the operation builds.
            return EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public void NormalizeFavoriteAliasesTable(NormalizeTableType tableType)
        {
            NormalizeTableOperation op = new NormalizeTableOperation(tableType);
            // Blocks until the operation has processed the requested table type.
            EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public Task<List<IDBImageWrapper>> GetAllImagesAsync()
        {
            GetAllImages op = new GetAllImages();
            // The returned task completes with every image wrapper the operation reads.
            return EnqueueAsync(op, SubPriorityEnum.BackgroundOperation);
        }

        public void UpdateFavoriteAlias(DBFavoriteAliasWrapper dbFilterFavoriteAlias)
        {
            UpdateFavoriteAliasOperation op = new UpdateFavoriteAliasOperation(dbFilterFavoriteAlias);
            // Waits for the update, unlike RemoveFavoriteAlias.
            EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public List<IDBImageStateWrapper> GetDanglingImageStates()
        {
            GetDanglingImageStatesOperation op = new GetDanglingImageStatesOperation();
            // Blocks and returns the states the operation reports as dangling.
            return EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        private ChangeImagesPathOperation CreateChangeImagesPathOperation(IReadOnlyCollection<IDAMImageModel> images, FolderPathModel destinationFolderPath)
        {
            // Shared by ChangeImagesFolder and ChangeImagesFolderSync, so both reject null
            // arguments the same way. An empty images collection is accepted and still produces an
            // operation.
            if (images == null)
                throw new ArgumentNullException(nameof(images));

            if (destinationFolderPath == null)
                throw new ArgumentNullException(nameof(destinationFolderPath));

            return new ChangeImagesPathOperation(images, destinationFolderPath);
        }

        public Int32 GetDBMajorVersion(String catalogPath)
        {
            DBMajorVersionOperation op = new DBMajorVersionOperation(catalogPath);

            // The version is read through the queue like every other database call, and the caller
            // blocks until it returns.
            return EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public Boolean SetDBMajorVersion(String catalogPath)
        {
            SetDBMajorVersionOperation op = new SetDBMajorVersionOperation(catalogPath);
            // Blocks and returns the Boolean reported by the operation for catalogPath.
            return EnqueueSync(op, SubPriorityEnum.BackgroundOperation);
        }

        public void Dispose()
        {
            // Stops the task manager that runs every operation. _dbContext is not disposed here.
            _dbTaskManager.Stop();
        }
        
        /// <summary>
        /// Always false for this implementation.
        /// </summary>
        public Boolean IsFake { get { return false; } }

        /// <summary>
        /// Maps each of the 13 listed values to the wrapper library's member of the same name. Any
        /// other value, such as an integer cast to the enum, reaches the default branch. A member
        /// added to either enum needs its own case here.
        /// </summary>
        private DBCoreWinWrapper.DefaultSmartFiltersEnum ConvertToCoreEnum(DefaultSmartFiltersEnum type)
        {
            switch (type)
            {
                case DefaultSmartFiltersEnum.Root:
                    return DBCoreWinWrapper.DefaultSmartFiltersEnum.Root;
                case DefaultSmartFiltersEnum.AllPhotos:
                    return DBCoreWinWrapper.DefaultSmartFiltersEnum.AllPhotos;
                case DefaultSmartFiltersEnum.OnThisDay:
                    return DBCoreWinWrapper.DefaultSmartFiltersEnum.OnThisDay;
                case DefaultSmartFiltersEnum.Trash:
                    return DBCoreWinWrapper.DefaultSmartFiltersEnum.Trash;
                case DefaultSmartFiltersEnum.Picked:
                    return DBCoreWinWrapper.DefaultSmartFiltersEnum.Picked;
                case DefaultSmartFiltersEnum.Rejected:
                    return DBCoreWinWrapper.DefaultSmartFiltersEnum.Rejected;
                case DefaultSmartFiltersEnum.RecentAdded:
                    return DBCoreWinWrapper.DefaultSmartFiltersEnum.RecentAdded;
                case DefaultSmartFiltersEnum.RecentEdits:
                    return DBCoreWinWrapper.DefaultSmartFiltersEnum.RecentEdits;
                case DefaultSmartFiltersEnum.Rated:
                    return DBCoreWinWrapper.DefaultSmartFiltersEnum.Rated;
                case DefaultSmartFiltersEnum.Unflagged:
                    return DBCoreWinWrapper.DefaultSmartFiltersEnum.Unflagged;
                case DefaultSmartFiltersEnum.OpenedImages:
                    return DBCoreWinWrapper.DefaultSmartFiltersEnum.OpenedImages;
                case DefaultSmartFiltersEnum.LostEdits:
                    return DBCoreWinWrapper.DefaultSmartFiltersEnum.LostEdits;
                case DefaultSmartFiltersEnum.Search:
                    return DBCoreWinWrapper.DefaultSmartFiltersEnum.Search;
                default:
                    // Thrown on the caller's thread, before any operation exists.
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        private void RestartQueueProcessing()
        {
            // Called once from the constructor, and handed to OpenCatalogOperation when the
            // catalog changes.
            _dbTaskManager.Restart();
        }

        #region Private EnqueueMethods

        /// <summary>
        /// Entry point for every queued call, including EnqueueSync. Operations are never run
        /// anywhere except inline here or through _dbTaskManager.
        /// </summary>
        public Task<T> EnqueueAsync<T>(DBOperation<T> operation, SubPriorityEnum priority = SubPriorityEnum.BackgroundOperation)
        {
            // When the calling thread's id is among the manager's Ids, the operation runs at once
            // on that thread instead of being queued. Otherwise, with a single-thread manager, an
            // operation that queued another and blocked on it through EnqueueSync would be waiting
            // on its own thread.
            if (_dbTaskManager.Ids.Contains(Thread.CurrentThread.ManagedThreadId))
            {
                // Execute runs before Task.FromResult is called. An exception from it is therefore
                // thrown straight out of EnqueueAsync instead of being stored in a task, and the
                // priority argument is ignored on this path.
                return Task.FromResult<T>(operation.Execute(_dbContext));
            }
            // Every queued operation uses PriorityEnum.Highest; only the sub-priority differs
            // between calls. The lambda captures the operation, which executes against _dbContext
            // when the manager runs it.
            return _dbTaskManager.ScheduleAsync(() => operation.Execute(_dbContext), PriorityEnum.Highest, priority);
        }

        private T EnqueueSync<T>(DBOperation<T> operation, SubPriorityEnum priority = SubPriorityEnum.BackgroundOperation)
        {
            // Blocks the caller on Result. If the scheduled task is faulted, the exception comes
            // back wrapped in an AggregateException, whereas on the inline path it propagates
            // unwrapped.
            return EnqueueAsync(operation, priority).Result;
        }
        #endregion

        /// <summary>
        /// Used only by ChangeCatalog, to raise the catalog-changed notification.
        /// </summary>
        private readonly DAMController _damController;

        /// <summary>
        /// The one context passed to every operation's Execute, inline or queued.
        /// </summary>
        private readonly DBContext _dbContext;

        /// <summary>
        /// Owns the single database thread. It is created in the constructor, restarted through
        /// RestartQueueProcessing, and stopped in Dispose.
        /// </summary>
        private readonly TaskManager _dbTaskManager;
    }
}
