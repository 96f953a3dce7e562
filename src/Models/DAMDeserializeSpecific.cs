/*
 * Loads images for DAM documents by wrapping another IImageLoader. It drops raw images when the
 * raw permission is off, and it replaces the reported image size with the crop size from the DAM
 * image model. The two LoadInitial methods resolve an original image path, load it through
 * LoadImage, build ImageInfo through CreateImageInfo, and pass both to the document. Every outcome
 * becomes a SydalinLoadDocumentResult.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.DataModels;
using Common.Core.Interfaces;
using Common.Core.Interfaces.History;
using Common.Core.Models;
using Common.Core.Storages;
using Common.Infrastructure;
using Common.Infrastructure.Common;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Logics;
using Sydalin.Core.Documents;
using Sydalin.Core.Models.History;
using MiplWrapper;
using PListNet.Nodes;

namespace Sydalin.DAM.Core.Models
{
    public class DAMDeserializeSpecific : IDeserializeSpecific<ISydalinImageDocument>, IImageLoader
    {
        /// <summary>
        /// Inner loader that opens the file and builds ImageInfo; this class only filters and
        /// adjusts what it returns.
        /// </summary>
        readonly IImageLoader _imageLoader;

        /// <summary>
        /// Supplies the stored width, height and crop state that GetAdoptedImageSize checks against
        /// the loaded image.
        /// </summary>
        readonly IDAMImageModel _imageModel;

        public DAMDeserializeSpecific(IImageLoader imageLoader, IDAMImageModel model)
        {
            _imageModel = model.OrThrowIfNull(nameof(model));
            _imageLoader = imageLoader.OrThrowIfNull(nameof(imageLoader));
        }

        public ImageInfo CreateImageInfo(IMiplImage image, string path, CancellationToken token)
        {
            ImageInfo imageInfo = _imageLoader.CreateImageInfo(image, path, token);
            // The inner loader's size is overwritten, so callers see the crop size whenever the
            // model matches this image.
            imageInfo.CurrentImageSize = GetAdoptedImageSize(_imageModel, image);

            return imageInfo;
        }

        public IMiplImage LoadImage(string path, string imageGuid, Size size, CancellationToken cancellationToken,
            bool isRawDevelopApply, bool isPreview = false, bool isFastRawPreview = false, long loaderId = -1)
        {
            IMiplImage image = null;
            bool rawHSSupport = ApplicationHelper.IsEnabled(PermissionEnum.RawHardwareSpecific);

            // The caller's size and flag arguments are not forwarded: the inner loader always gets
            // Size.Empty, false, false, true, with only path, guid, token and loader id passed
            // through.
            MiplImageLoadResult miplImageLoadResult = _imageLoader.OpenImage(path, imageGuid, Size.Empty, cancellationToken,
                                                                             false, false,
                                                                             true, loaderId);

            if (miplImageLoadResult.LoadResult == MiplReaderErrorCode.IR_OK)
            {
                // A raw image is kept only when RawHardwareSpecific is enabled; otherwise the
                // method returns null, the same as for any non-OK load result.
                if (!miplImageLoadResult.Image.GetIsRaw() || rawHSSupport)
                {
                    image = miplImageLoadResult.Image;
                }
            }

            return image;
        }

        public async Task<ILoadDocumentResult<ISydalinImageDocument>> LoadInitialAsync(DictionaryNode node,
            ISydalinImageDocument document, string documentName, IRenderManager renderManager,
            CancellationToken cancellationToken, long loaderId = -1)
        {
            // The plist holds a cache key rather than a file path, and the cache manager maps that
            // key to the file on disk.
            string mpOriginalImagePath = PListParseHelper.GetValueStringNode(node, "MPOriginalImagePath");
            string originalImagePath = document.CacheManager.GetPathFileByKey(mpOriginalImagePath);

            // The result starts as a failure, so a null image leaves OpenDocumentError with no
            // exception, and a thrown exception is attached to this same failure result.
            SydalinLoadDocumentResult result =
                new SydalinLoadDocumentResult(false, DocumentErrorsEnum.OpenDocumentError, string.Empty, null);
            try
            {
                IMiplImage image = LoadImage(originalImagePath, cancellationToken, loaderId);

                if (image != null)
                {
                    ImageInfo imageInfo = CreateImageInfo(image, originalImagePath, cancellationToken);

                    // The document file, not the original image, becomes the opened file info.
                    var openpedFileInfo = new FileInfo(documentName);

                    await document.LoadImageFromDocumentAsync(renderManager, cancellationToken, image, imageInfo,
                                                              openpedFileInfo);
                    result = new SydalinLoadDocumentResult(true, DocumentErrorsEnum.Ok, string.Empty, document);
                }
            }
            catch (Exception e)
            {
                result.Exception = e;
            }

            return result;
        }

        public async Task<ILoadDocumentResult<ISydalinImageDocument>> LoadInitialPluginSmartAsync(
            ISydalinImageDocument document, IRenderManager renderManager, CancellationToken cancellationToken,
            string originalImagePath, string originalImageName, long loaderId = -1)
        {
            SydalinLoadDocumentResult result =
                new SydalinLoadDocumentResult(false, DocumentErrorsEnum.OpenDocumentError, string.Empty, null);
            // This runs before the try block, so an exception from the cache propagates to the
            // caller instead of being stored on the result.
            string cacheOriginalImagePath = document.CacheManager.AddInitialImageFileToCache(originalImagePath);

            try
            {
                IMiplImage image = LoadImage(cacheOriginalImagePath, cancellationToken, loaderId);

                if (image != null)
                {
                    ImageInfo imageInfo = CreateImageInfo(image, cacheOriginalImagePath, cancellationToken);
                    // The opened file info points at the caller's original path, while the pixels
                    // come from the cached file.
                    var openpedFileInfo = new FileInfo(originalImagePath);

                    renderManager.ClearRender();
                    await document.LoadImageFromDocumentAsync(renderManager, cancellationToken, image, imageInfo,
                                                              openpedFileInfo);
                    result = new SydalinLoadDocumentResult(true, DocumentErrorsEnum.Ok, string.Empty, document);
                }
            }
            catch (Exception e)
            {
                result.Exception = e;
            }

            return result;
        }

        /// <summary>
        /// These overloads call the full LoadImage with no size and the same fixed flags; this one
        /// keeps the guid, and the next uses an empty one.
        /// </summary>
        public IMiplImage LoadImage(string fileName, string imageGuid, CancellationToken cancellationToken, long loaderId = -1)
        {
            return LoadImage(fileName, imageGuid, Size.Empty, cancellationToken, false, false, true, loaderId);
        }

        public IMiplImage LoadImage(string fileName, CancellationToken cancellationToken, long loaderId = -1)
        {
            return LoadImage(fileName, string.Empty, Size.Empty, cancellationToken, false, false, true, loaderId);
        }

        public FilterType DeserializeFilterIdentifier(string filterIdentifier)
        {
            return filterIdentifier.ToFilterType();
        }

        public DictionaryNode GetEffectsListNode(ArrayNode arrayNode, string effectName, bool isEffectRawSpecific)
        {
            // Picks the dictionary whose Identifier equals effectName; isEffectRawSpecific plays
            // no part in the lookup.
            return PListParseHelper.SelectNodeFromArray(arrayNode, "Identifier", effectName);
        }

        public string DeserializeEffectOptionalData(ICacheManager cacheManager, string optionalData)
        {
            // Optional effect data is stored as a cache key, which is resolved here to a cached
            // file path.
            return cacheManager.GetPathFileByKey(optionalData);
        }

        /// <summary>
        /// Example: the model is 4000x3000, the loaded image is 4000x3000 and the crop gives
        /// 2000x1500, so the result is 2000x1500. If the loaded image were 1000x750, the sizes
        /// would differ and 1000x750 would be returned despite the crop.
        /// </summary>
        static Size GetAdoptedImageSize(IDAMImageModel imageModel, IMiplImage image)
        {
            var imageSize = image.GetSize();
            var modelSize = new Size(imageModel.Width, imageModel.Height);

            if (CropHelper.TryGetSize(imageModel?.CurrentState?.CropInfo, out Size adoptedSize) && modelSize == imageSize)
            {
                return adoptedSize;
            }

            return imageSize;
        }

        public Size GetCanvasSize()
        {
            return Size.Empty;
        }

        public MiplImageLoadResult OpenImage(string path, string imageGuid, Size size, CancellationToken cancellationToken, bool isRawDevelopApply, bool isPreview = false, bool isFastRawPreview = false, long loaderId = -1)
        {
            // Opening goes through LoadImage, which calls the inner loader's OpenImage, so this
            // class never calls this method itself, and it always throws.
            throw new NotSupportedException();
        }
    }
}
