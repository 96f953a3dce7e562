// Stand-in for Sydalin.Core.Managers.SydalinLoadManager (outside editor): plain stand-in, hands a loaded image to its document; unpacking editor document files is the editor's and fails here.
using System.Threading;
using System.Threading.Tasks;
using Common.Core.DataModels;
using Common.Core.DataModels.History;
using Common.Core.Interfaces;
using MiplWrapper;

namespace Sydalin.Core.Managers
{
    public class SydalinLoadManager : ILoadManager<ISydalinImageDocument>
    {
        public Task InitDocumentWithImageAsync(ISydalinImageDocument document, IRenderManager renderManager, IMiplImage image,
            ImageInfo imageInfo, bool isInitialLoad, CancellationToken cancellationToken)
        {
            return document.LoadImageFromDocumentAsync(renderManager, cancellationToken, image, imageInfo, imageInfo.FileInfo);
        }

        public Task<UnpackedDocument> UnpackDocumentAsync(string documentPath, IDocumentManager documentManager, ITaskManager taskManager,
            ICacheManager cacheManager, object documentInfoFactory)
        {
            return Task.FromResult(new UnpackedDocument { IsSuccess = false, CacheManager = cacheManager });
        }
    }
}
