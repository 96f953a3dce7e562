/*
 * Defines a catalog tree node that holds image models. It covers identity and display properties,
 * visibility and selection state, binding images to the node, filter and sort settings, renaming,
 * shortcut membership, and the events raised when its images or name change.
 */
namespace Sydalin.DAM.Core.Interfaces
{
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Common.Infrastructure.Data.DataRows;
    using Common.Infrastructure.Enums;

    using DBCoreWinWrapper;

    using Sydalin.DAM.Core.Enums;
    using Sydalin.DAM.Core.Models;
    using Sydalin.DAM.Infrastructure.DataModels;
    using Sydalin.DAM.Infrastructure.Enums;

    public interface ICatalogNodeModel
    {
        bool CanBeHidden { get; }

        bool CanDragImages { get; }

        string ExtendedId { get; }

        long Id { get; }

        bool IsParentRoot { get; }

        /// <summary>
        /// IsRemoved is the only property here that can be set; all the others are read-only
        /// through this interface.
        /// </summary>
        bool IsRemoved { get; set; }

        bool IsRootNode { get; }

        bool IsSelected { get; }

        bool IsVisible { get; }

        string Name { get; }

        NodeTypeEnum NodeType { get; }

        string Title { get; }

        void AddChildImageModels(IDAMImageModel image);

        IReadOnlyCollection<IDAMImageModel> AddChildImageModels(IEnumerable<IDAMImageModel> images);

        void AddToShortcuts(DBFavoriteAliasWrapper alias);

        /// <summary>
        /// Binding is asynchronous while UnbindImagesFromNode is synchronous, though both take a
        /// List of images.
        /// </summary>
        Task BindImagesToNodeAsync(List<IDAMImageModel> images);

        void ChangeVisibility(bool isVisible);

        bool ContainsImage(IDAMImageModel imageModel);

        void CreateChildNode();

        IEnumerable<IDAMImageModel> GetAllVisibleNodeImages();

        List<IDAMImageModel> GetFilteredNodeImages();

        string GetFullName();

        int GetImagesCount();

        bool GetIsDropAllowed();

        bool HasImages();

        bool HasVisibleImages();

        void ImportImages(IReadOnlyCollection<IDAMImageModel> addedImages);

        void NavigateAllPhotosCollection();

        void RaiseGalleryImagesRemoved(IReadOnlyCollection<IDAMImageModel> images);

        /// <summary>
        /// When updateMode is omitted, images are reported in Add mode.
        /// </summary>
        void RaiseGalleryImagesUpdated(IEnumerable<IDAMImageModel> imageModels, ImagesUpdateModeEnum updateMode = ImagesUpdateModeEnum.Add);

        /// <summary>
        /// updateImagesCount defaults to true, as raiseImagesRemoved does on RemoveImagesFromNode.
        /// </summary>
        void RaiseImagesRemoved(IReadOnlyCollection<IDAMImageModel> imageModels, bool updateImagesCount = true);

        void RaiseNodeRenamed();

        void RaiseTitleChanged();

        void Remove();

        void Remove(bool refreshImagesCount);

        void RemoveFromCache();

        void RemoveFromShortcuts();

        void RemoveImagesFromNode(IReadOnlyCollection<IDAMImageModel> imageModels, bool raiseImagesRemoved = true);

        Task RenameAsync(string newName);

        void Select();

        void SetFilterSettings(FilterTypeEnum attributesFilter);

        Task SetImagesFromDBAsync(IEnumerable<IDAMImageModel> images);

        void SetRawJpgFilterSettings(RawJpgPairDisplayOptions rawJpgPairDisplayOption);

        void SetSortSettings(SortSettingsDataModel sortSettings);

        void StartEditName();

        /// <summary>
        /// Any class already meets this through object.ToString, so the declaration adds no
        /// requirement.
        /// </summary>
        string ToString();

        void UnbindImagesFromNode(List<IDAMImageModel> images);

        void UpdateImagesCount();
    }
}
