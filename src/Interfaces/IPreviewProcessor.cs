/*
 * Builds a preview document from a MiplImage preview, a cache manager and an image guid, then
 * yields an edited preview from that document and the given parameters.
 */
using System.Threading;
using Common.Core.Images.Base;
using Common.Core.Interfaces;
using Common.Core.Models.Document;
using Sydalin.DAM.Core.DataModels;
using MiplWrapper;

namespace Sydalin.DAM.Core.Interfaces
{
    internal interface IPreviewProcessor
    {
        PreviewImageDocument CreatePreviewDocument(ICacheManager cacheManager, IMiplImage originalPreview, string imageGuid, CancellationToken cancellationToken);
        IPreviewImage GetEditedPreview(PreviewImageDocument document, ImageGetPreviewParameters parameters);
    }
}
