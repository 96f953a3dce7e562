/*
 * Carries a loaded preview with its image guid, size, state hash and force flag; CurrentImageSize
 * is its only settable member.
 */
using System.Drawing;
using Common.Core.Images.Base;
using Sydalin.DAM.Core.Enums;

namespace Sydalin.DAM.Core.Interfaces
{
    public interface IImagePreviewDataModel
    {
        IPreviewImage Preview { get; }
        string ImageGuid { get; }
        PreviewSizeEnum PreviewSize { get; }
        string StateHash { get; }
        Size CurrentImageSize { get; set; }
        bool IsForceUpdate { get; }
    }
}
