/*
 * Reads image metadata from files and stores it in the database, either for one image, for a batch
 * at once, or as a two-step job whose results are written later. In the two-step path,
 * UpdateImageMetadataModel.UpdateExiv calls FillImagesShortMetadata to collect UpdateMetadataArg
 * entries and images to remove. The caller later passes those lists to UpdateImages, which removes
 * images, writes metadata and raises ExivDataUpdated. ImageMetadataUpdateProvider tracks the guids
 * of images being refreshed: GetIsShortMetadataUpdateNeeded registers one, and the short attribute
 * reader releases it whenever the file exists. Reading attributes also updates the image's
 * attribute model and stored size in place.
 */
using Sydalin.DAM.Core.Interfaces;
using System.Collections.Generic;
using System.Linq;
using Sydalin.DAM.Core.Interfaces.Managers;
using System.Threading;
using System;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.Mediators;
using Common.Core.Interfaces;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Enums;
using Sydalin.DAM.Core.Providers;
using Sydalin.DAM.Core.Converters;
using Sydalin.DAM.Core.Helpers;

namespace Sydalin.DAM.Core.Models.Metadata
{
    public class MetadataModel
    {
        /// <summary>
        /// Not read anywhere.
        /// </summary>
        public const int CountItemsByIteration = 100;
        private readonly IDBManager _dbManager;
        private readonly IImagesManager _imagesManager;
        private readonly IExifLoader _exifLoader;
        private readonly ImageMetadataUpdateProvider _imageMetadataUpdateProvider;
        private readonly ImageModelEventsGroup _imageModelEvents;


        public MetadataModel(IDBManager dbManager, IImagesManager imagesManager, IExifLoader exifLoader,
            IEventMediatorContainer mediatorContainer)
        {
            _dbManager = dbManager.OrThrowIfNull(nameof(dbManager));
            _imagesManager = imagesManager.OrThrowIfNull(nameof(imagesManager));
            _exifLoader = exifLoader.OrThrowIfNull(nameof(exifLoader));
            _imageMetadataUpdateProvider = new ImageMetadataUpdateProvider();
            _imageModelEvents = mediatorContainer.GetEvents<ImageModelEventsGroup>();
        }

        public bool GetShortMetadataIsInvalid(IDAMImageModel imageModel)
        {
            var attrModel = imageModel.ImageAttributesModel;
            // Null attributes count as valid; an ExivVersion below 1 marks metadata that must be
            // reread.
            return attrModel != null && attrModel.ExivVersion < 1;
        }

        public bool GetIsShortMetadataUpdateNeeded(IDAMImageModel imageModel)
        {
            // Operands run left to right: the guid is registered only when metadata is invalid,
            // and registration returns false if the image is already in progress, so at most one
            // caller gets true per guid until it is released. The video check comes after
            // registration.
            return GetShortMetadataIsInvalid(imageModel) && _imageMetadataUpdateProvider.TryAddUpdatingImages(imageModel.Guid) && !imageModel.IsVideo;
        }

        public void ReloadImageMetadata(IDAMImageModel imageModel)
        {
            // Short read through ExivAttributesHelper, while FillImageMetadata uses the full
            // ExifLoader read; in both, the database is written only when attributes were found.
            var exivAttributes = GetImageShortExivAttributes(imageModel);
            SetImageMetadata(imageModel, exivAttributes);
        }

        public void FillImageMetadata(IDAMImageModel imageModel)
        {
            var exivAttributes = GetImageExivAttributes(imageModel);
            SetImageMetadata(imageModel, exivAttributes);
        }

        public void FillImagesShortMetadata(UpdateImageMetadataModel model)
        {
            foreach (var image in model.Model)
            {
                // Checked before each image; images processed so far keep their entries in both
                // lists.
                if (model.Token.IsCancellationRequested)
                {
                    return;
                }
                var exifAttributes = GetImageShortExivAttributes(image);
                // A non-video image is scheduled for removal when its file yields no attributes or
                // its size is unsupported; with attributes but an unsupported size it lands in
                // both lists. Videos never yield attributes here, so they end up in neither.
                if (exifAttributes == null || !ImportHelper.IsFileSupported(image.Width, image.Height))
                {
                    if(!image.IsVideo)
                    {
                        model.ImagesToRemove.Add(image);
                    }
                }

                if (exifAttributes != null )
                {
                    var exiv = new UpdateMetadataArg(image, new SetImageExivDTO(image.DBImage, exifAttributes),
                        model.CatalogNode);
                    model.ImageExifs.Add(exiv);
                }
            }
        }

        public void FillImagesMetadata(IEnumerable<IDAMImageModel> imageModels)
        {
            var imageExifs = new List<UpdateMetadataArg>();
            // Videos are filtered out and each DTO carries no catalog node; all found entries go
            // to the database in one call at ImageExvUpdate priority.
            foreach (var image in imageModels.Where(x => !x.IsVideo))
            {
                var exifAttributes = GetImageExivAttributes(image);
                if (exifAttributes != null)
                {
                    var exiv = new UpdateMetadataArg(image, new SetImageExivDTO(image.DBImage, exifAttributes),
                        null);
                    imageExifs.Add(exiv);
                }
            }

            _dbManager.SetImagesMetadata(imageExifs.Select(x => x.SetImageExivDTO), SubPriorityEnum.ImageExvUpdate);
        }

        public void UpdateImages(List<UpdateMetadataArg> imageExifs, List<IDAMImageModel> imagesToRemove,
            SubPriorityEnum subPriority)
        {
            // Removal runs before the metadata write, and each step is skipped when its list has
            // no items.
            if (imagesToRemove.HasItems())
            {
                _imagesManager.RemoveImagesFromCatalogImmediately(imagesToRemove);
            }

            if (imageExifs.HasItems())
            {
                _dbManager.SetImagesMetadata(imageExifs.Select(x => x.SetImageExivDTO), subPriority);

                // The event carries the image models of the entries just written.
                var images = imageExifs.Select(x => x.ImageModel);
                _imageModelEvents.ExivDataUpdated.Push(images.ToExtendedReadOnly());
            }
        }

        private DBExivImgAttribWrapper GetImageShortExivAttributes(IDAMImageModel imageModel)
        {
            DBExivImgAttribWrapper imgAttributes = null;
            // For a missing file the method returns null without touching the attribute model or
            // the in-progress set.
            if (imageModel.GetIsImageExist())
            {
                var attributesModel = imageModel.ImageAttributesModel;
                var fileInfo = new System.IO.FileInfo(imageModel.GetImagePath());

                // Videos are not read, but their guid is still released below.
                if(!imageModel.IsVideo)
                {
                    var metadata = ExivAttributesHelper.GetImageMetadataDTO(_exifLoader, fileInfo);
                    if (metadata != null)
                    {
                        // The image's own attribute model is updated in place, and its
                        // ExivAttributes become the result.
                        attributesModel.FillMetadata(metadata.Attributes);
                        attributesModel.UpdateImageDateTime();
                        UpdateImageSize(imageModel, metadata.Width, metadata.Height);
                        imgAttributes = attributesModel.ExivAttributes;
                    }
                }
                // Released whether or not metadata was found, so a later
                // GetIsShortMetadataUpdateNeeded call can register the image again.
                _imageMetadataUpdateProvider.RemoveUpdatedImage(imageModel.Guid);
            }

            return imgAttributes;
        }

        private DBExivImgAttribWrapper GetImageExivAttributes(IDAMImageModel imageModel)
        {
            DBExivImgAttribWrapper imgAttributes = null;
            if (imageModel.GetIsImageExist() && !imageModel.IsVideo)
            {
                var attributesModel = imageModel.ImageAttributesModel;
                var path = imageModel.GetImagePath();
                var metadata = _exifLoader.ReadMetadata(path);
                if (metadata != null)
                {
                    attributesModel.FillMetadata(metadata);
                    attributesModel.UpdateImageDateTime();
                    UpdateImageSize(imageModel, metadata.Width, metadata.Height);
                    imgAttributes = attributesModel.ExivAttributes;
                }
                _imageMetadataUpdateProvider.RemoveUpdatedImage(imageModel.Guid);
            }

            return imgAttributes;
        }

        private void UpdateImageSize(IDAMImageModel imageModel, int width, int height)
        {
            // Zero means the size is unknown and the stored value is kept; for width 0 and height
            // 3000 only Height changes.
            if (width != 0)
            {
                imageModel.DBImage.Width = width;
            }

            if (height != 0)
            {
                imageModel.DBImage.Height = height;
            }  
        }

        private void SetImageMetadata(IDAMImageModel imageModel, DBExivImgAttribWrapper exivAttributes)
        {
            if (exivAttributes != null)
            {
                _dbManager.SetImageMetadata(imageModel.DBImage, exivAttributes);
            }
        }
    }

    /// <summary>
    /// One short-metadata refresh job: its input images, cancellation token and catalog node, plus
    /// the two result lists that FillImagesShortMetadata fills for the caller to write later.
    /// </summary>
    public class UpdateImageMetadataModel
    {
        private readonly MetadataModel _exivUpdateModel;
        public IEnumerable<IDAMImageModel> Model { get; }
        public SubPriorityEnum SubPriority { get; }
        public CancellationToken Token { get; }
        public Action AfterUpdate { get; }
        public List<UpdateMetadataArg> ImageExifs { get; }
        public List<IDAMImageModel> ImagesToRemove { get; }
        public ICatalogNodeModel CatalogNode { get; }

        public UpdateImageMetadataModel(IEnumerable<IDAMImageModel> model, MetadataModel exivUpdateModel, SubPriorityEnum subPriority, CancellationToken token, ICatalogNodeModel catalogNode, Action action = null)
        {
            Model = model;
            SubPriority = subPriority;
            Token = token;
            _exivUpdateModel = exivUpdateModel;
            AfterUpdate = action;
            CatalogNode = catalogNode;
            ImageExifs = new List<UpdateMetadataArg>();
            ImagesToRemove = new List<IDAMImageModel>();
        }

        public bool CanUpdate()
        {
            // A job with no catalog node is always updatable; a job tied to a node stops once that
            // node is removed.
            return CatalogNode == null || !CatalogNode.IsRemoved;
        }

        public void UpdateExiv()
        {
            if (!Token.IsCancellationRequested && CanUpdate())
            {
                _exivUpdateModel.FillImagesShortMetadata(this);
                // AfterUpdate runs whenever the fill ran, including when cancellation cut it short
                // partway.
                AfterUpdate?.Invoke();
            }
        }
    }

    /// <summary>
    /// Pairs an image with its pending database DTO and keeps the catalog node, so the write can be
    /// skipped if the node was removed after the read.
    /// </summary>
    public class UpdateMetadataArg
    {
        private readonly ICatalogNodeModel _catalogNode;

        public UpdateMetadataArg(IDAMImageModel imageModel, SetImageExivDTO setImageExivDTO, ICatalogNodeModel catalogNode)
        {
            ImageModel = imageModel;
            SetImageExivDTO = setImageExivDTO;
            _catalogNode = catalogNode;
        }
        
        public IDAMImageModel ImageModel { get; }
        public SetImageExivDTO SetImageExivDTO { get; }
         
        public bool CanUpdate()
        {
            return _catalogNode == null || !_catalogNode.IsRemoved;
        }
    }
}
