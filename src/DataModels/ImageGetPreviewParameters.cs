/*
 * Describes one preview request: the image, the preview size wanted, an optional callback that
 * receives the result, and whether to force a refresh.
 */
using System;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models;

namespace Sydalin.DAM.Core.DataModels
{
    public class ImageGetPreviewParameters
    {
        public IDAMImageModel Model { get; private set; }
        public Action<IImagePreviewDataModel> PreviewAction { get; private set; }
        public PreviewSizeEnum PreviewSize { get; set; }

        public bool IsForceUpdate { get; private set; }

        /// <summary>
        /// PreviewAction defaults to null and IsForceUpdate to false. Only PreviewSize can change
        /// after construction; the other properties have private setters.
        /// </summary>
        public ImageGetPreviewParameters(IDAMImageModel model, PreviewSizeEnum previewSize, Action<IImagePreviewDataModel> previewAction = null, bool isForceUpdate = false)
        {
            Model = model;
            PreviewAction = previewAction;
            PreviewSize = previewSize;
            IsForceUpdate = isForceUpdate;
        }
    }
}
