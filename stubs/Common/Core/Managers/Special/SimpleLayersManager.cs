// Stand-in for Common.Core.Managers.Special (outside editor framework): plain stand-in, the layers manager of export and preview documents; it keeps nothing and does nothing.
using System.Drawing;
using System.Threading;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Infrastructure.Interfaces.Image;
using MiplWrapper;

namespace Common.Core.Managers.Special
{
    public class SimpleLayersManager : ILayersManager
    {
        public SimpleLayersManager(IFiltersInfo filtersInfo, IWorkspacesList workspacesList, IFiltersGroupFactory filtersGroupFactory,
            IImageSizeCalculator imageSizeCalculator)
        {
        }

        public void InitImage(IImageDocument document, string name, string path, IMiplImage image, CancellationToken cancellationToken)
        {
            cancellationToken.ThrowIfCancellationRequested();
        }

        public void SetCurrentLayer(IImageDocument document, string layerId)
        {
        }

        public void ChangeCanvasSize(IImageDocument document, Size canvasSize)
        {
        }

        public void Dispose()
        {
        }
    }
}
