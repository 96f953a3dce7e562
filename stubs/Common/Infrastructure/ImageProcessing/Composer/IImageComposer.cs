// Stand-in for Common.Infrastructure.ImageProcessing.Composer (outside editor engine): plain stand-in, the contract of the renderer's image composer.
using System;
using Common.ImageProcessing.Primitives;

namespace Common.Infrastructure.ImageProcessing.Composer
{
    public interface IImageComposer
    {
        string ImageGuid { get; }

        /// <summary>
        /// Raised with the rendered image after GenerateDataForExport.
        /// </summary>
        event Action<ICommonImageInfo> ExportRequested;

        void GenerateDataForExport(IntSize originalImageSize);
    }
}
