// Stand-in for Sydalin.Core.Documents.SydalinDeserializeSpecific (outside editor): plain stand-in, loads a document's original image through the host's image loader.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Infrastructure.Common;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Extensions;
using PListNet.Nodes;

namespace Sydalin.Core.Documents
{
    public class SydalinDeserializeSpecific : IDeserializeSpecific<ISydalinImageDocument>
    {
        private readonly IImageLoader _imageLoader;

        public SydalinDeserializeSpecific(IImageLoader imageLoader)
        {
            _imageLoader = imageLoader;
        }

        public Task<ILoadDocumentResult<ISydalinImageDocument>> LoadInitialAsync(DictionaryNode node, ISydalinImageDocument document,
            string documentName, IRenderManager renderManager, CancellationToken cancellationToken, long loaderId = -1)
        {
            var originalImagePath = document.CacheManager.GetPathFileByKey(PListParseHelper.GetValueStringNode(node, "MPOriginalImagePath"));
            return LoadAsync(document, renderManager, originalImagePath, new FileInfo(documentName), cancellationToken, loaderId);
        }

        public Task<ILoadDocumentResult<ISydalinImageDocument>> LoadInitialPluginSmartAsync(ISydalinImageDocument document,
            IRenderManager renderManager, CancellationToken cancellationToken, string originalImagePath, string originalImageName,
            long loaderId = -1)
        {
            var cachedImagePath = document.CacheManager.AddInitialImageFileToCache(originalImagePath);
            return LoadAsync(document, renderManager, cachedImagePath, new FileInfo(originalImagePath), cancellationToken, loaderId);
        }

        public FilterType DeserializeFilterIdentifier(string filterIdentifier)
        {
            return filterIdentifier.ToFilterType();
        }

        public DictionaryNode GetEffectsListNode(ArrayNode arrayNode, string effectName, bool isEffectRawSpecific)
        {
            return PListParseHelper.SelectNodeFromArray(arrayNode, "Identifier", effectName);
        }

        public string DeserializeEffectOptionalData(ICacheManager cacheManager, string optionalData)
        {
            return cacheManager.GetPathFileByKey(optionalData);
        }

        private async Task<ILoadDocumentResult<ISydalinImageDocument>> LoadAsync(ISydalinImageDocument document, IRenderManager renderManager,
            string imagePath, FileInfo fileInfo, CancellationToken cancellationToken, long loaderId)
        {
            var result = new SydalinLoadDocumentResult(false, DocumentErrorsEnum.OpenDocumentError, string.Empty, null);
            try
            {
                var image = _imageLoader.LoadImage(imagePath, cancellationToken, loaderId);
                if (image != null)
                {
                    var imageInfo = _imageLoader.CreateImageInfo(image, imagePath, cancellationToken);
                    await document.LoadImageFromDocumentAsync(renderManager, cancellationToken, image, imageInfo, fileInfo);
                    result = new SydalinLoadDocumentResult(true, DocumentErrorsEnum.Ok, string.Empty, document);
                }
            }
            catch (Exception e)
            {
                result.Exception = e;
            }

            return result;
        }
    }
}
