/*
 * Exposes one image's size and flip/rotate info, and turns a processing object into a preview
 * image.
 */
using System.Drawing;
using Common.Core.Images.Base;
using Common.Core.Interfaces;
using Common.Infrastructure.Models.FlipRotate;
using Sydalin.DAM.Core.DataModels;

namespace Sydalin.DAM.Core.Interfaces
{
    public interface IPreviewProcessingHandler
    {
        FlipRotateInfo FlipRotateInfo { get; }

        Size GetImageSize();
        IPreviewImage ProcessPreview(IProcessingExtended processing);
    }
}
