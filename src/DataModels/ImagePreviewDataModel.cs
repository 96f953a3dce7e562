using System.Drawing;
using Common.Core.Images.Base;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Interfaces;

namespace Sydalin.DAM.Core.DataModels
{
    /// <summary>
    /// Size.Empty in CurrentImageSize means no size has been set yet.
    /// </summary>
    public class ImagePreviewDataModel : IImagePreviewDataModel
    {
        public IPreviewImage Preview { get; }
        public string ImageGuid { get; }

        /// <summary>
        /// ImageDataModel preview checksum. 
        /// </summary>
        public string StateHash { get; }

        /// <summary>
        /// Current size of ImageDataModel wrapper (without zoom)
        /// </summary>
        public Size CurrentImageSize { get; set; }

        public PreviewSizeEnum PreviewSize { get; }

        /// <summary>
        /// Repload exists Image, don't use from cache 
        /// </summary>
        public bool IsForceUpdate { get; }

        /// <summary>
        /// CurrentImageSize starts as Size.Empty and is set later by whoever shows the preview.
        /// </summary>
        public ImagePreviewDataModel(string imageGuid, IPreviewImage preview, PreviewSizeEnum previewSize,
            string stateHash, bool isForceUpdate = false)
        {
            ImageGuid = imageGuid;
            Preview = preview;
            PreviewSize = previewSize;
            StateHash = stateHash;
            IsForceUpdate = isForceUpdate;
            CurrentImageSize = Size.Empty;
        }
    }
}
