// Stand-in for Common.Files.Export.ImageExporter (outside editor engine): plain stand-in, renders and writes nothing.
using System.Threading;
using Common.Core.Interfaces;
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.DataModels.Export.Models;
using Common.Infrastructure.Interfaces;

namespace Common.Files.Export
{
    public class ImageExporter
    {
        public ImageExporter(IApplicationInfo applicationInfo)
        {
        }

        public void Export(ICommonImageInfo imageData, ExportParameters parameters, CancellationToken cancellationToken,
            ICommonLayersManager layersManager, IExportManager exportManager, IImageDocument document)
        {
        }
    }
}
