/*
 * Carries the selected image model and a preview image together, both stored as given and
 * read-only afterwards.
 */
using Common.Core.Images.Base;
using Sydalin.DAM.Core.Models;

namespace Sydalin.DAM.Core.DataModels
{
    public class SelectedImageChangedParameters
    {
        public IDAMImageModel SelectedModel { get; }

        public IPreviewImage CurrentPreview { get; }

        public SelectedImageChangedParameters(IDAMImageModel selectedModel, IPreviewImage currentPreview)
        {
            SelectedModel = selectedModel;
            CurrentPreview = currentPreview;
        }
    }
}
