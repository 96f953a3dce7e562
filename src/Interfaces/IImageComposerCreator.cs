/*
 * Creates image composers for DAM image models, with isForce false by default. It also reports
 * whether an image is loaded and prepares composers for gallery images.
 */
namespace Sydalin.DAM.Core.Interfaces
{
    using Common.Infrastructure.ImageProcessing.Composer;

    using Sydalin.DAM.Core.Models;

    public interface IImageComposerCreator
    {
        bool IsImageLoaded(IDAMImageModel imageModel);

        IImageComposer CreateImageComposer(IDAMImageModel imageModel, bool isForce = false);

        void CreateComposerForGalleryImage(IDAMImageModel imageModel);
    }
}
