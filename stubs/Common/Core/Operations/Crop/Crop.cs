// Stand-in for Common.Core.Operations.Crop (outside editor framework): plain stand-in, the crop processing operation and the crop reader of history step files.
using System.Drawing;
using Common.Core.Models;

namespace Common.Core.Operations.Crop
{
    public class CropOperation
    {
        public CropOperation(ICropAdjustment cropAdjustment)
        {
        }
    }

    public static class CropDescriptionDeserializer
    {
        /// <summary>
        /// History step files are the editor's format, which this stand-in does not read: no
        /// crop size is found.
        /// </summary>
        public static bool TryGetCroppedImageSizeFromHistoryStep(string historyStepPath, out Size croppedImageSize)
        {
            croppedImageSize = Size.Empty;
            return false;
        }
    }
}
