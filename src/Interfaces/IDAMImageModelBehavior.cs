/*
 * Callbacks for changes to an image model: selection, state, accessibility, raw/jpg type,
 * previews, aspect ratio, and rating, color and flag updates, some passing the new value.
 */
using Sydalin.DAM.Infrastructure.Enums;

namespace Sydalin.DAM.Core.Interfaces
{
    public interface IDAMImageModelBehavior
    {
        void ImageSelected();
        void ImageMultiSelected();
        void ImageUnselected();
        void ImageStateChanged();
        void AccessibilityChanged(bool accessibility);
        void RawJpgTypeChanged(RawJpgType rawJpgType);
        void PreviewUpdated(IImagePreviewDataModel args);
        void AspectRatioChanged();
        void RatingUpdated(int rating);
        void ColorUpdated(ImageColorType imageColorType);
        void FlagUpdated(ImageFlagType imageFlagType);
    }
}
