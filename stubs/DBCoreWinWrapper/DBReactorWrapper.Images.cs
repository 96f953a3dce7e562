// Stand-in for DBCoreWinWrapper.DBReactorWrapper (outside native database wrapper): working replacement, the image and image attribute tables.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DBCoreWinWrapper
{
    public partial class DBReactorWrapper
    {
        /// <summary>
        /// Adds the image into args.PathModel with blank user attributes; an image of that name in
        /// that path is returned as it is.
        /// </summary>
        public IDBImageWrapper AddImage(AddNewImageArgs args)
        {
            return Write(() => ReadImage(AddImageRow(args, args.PathModel.Id)));
        }

        public List<IDBImageWrapper> AddImagesToFolder(List<AddNewImageArgs> args, DBRefFolderWrapper folder, DBPathWrapper path)
        {
            return Write(() => args.Select(x => ReadImage(AddImageRow(x, path?.Id ?? x.PathModel?.Id ?? folder.PathId))).ToList());
        }

        public IDBImageWrapper GetImage(DBPathWrapper path, string fileName)
        {
            return Read(() => Tables.Images.Values.Where(x => x.PathId == path.Id && x.FileName == fileName).Select(ReadImage).FirstOrDefault());
        }

        /// <summary>
        /// The images in the folder's own path.
        /// </summary>
        public List<IDBImageWrapper> GetImages(DBRefFolderWrapper folder)
        {
            return Read(() => Tables.Images.Values.Where(x => x.PathId == folder.PathId).Select(ReadImage).ToList());
        }

        public List<IDBImageWrapper> GetImages()
        {
            return Read(() => Tables.Images.Values.Select(ReadImage).ToList());
        }

        public List<IDBImageWrapper> GetImagesForPath(DBPathWrapper path)
        {
            return Read(() => Tables.Images.Values.Where(x => x.PathId == path.Id).Select(ReadImage).ToList());
        }

        /// <summary>
        /// The opened images in rootPath or below it on the volume.
        /// </summary>
        public List<IDBImageWrapper> GetOpenedImagesForRootPath(OSPath rootPath, long volumeId)
        {
            return Read(() =>
            {
                var pathIds = new HashSet<long>(Tables.Paths.Values
                    .Where(x => x.VolumeId == volumeId && (x.Path.WinPath == rootPath.WinPath || IsBelow(x.Path.WinPath, rootPath.WinPath)))
                    .Select(x => x.Id));
                return Tables.Images.Values
                    .Where(x => pathIds.Contains(x.PathId) && Tables.UserAttributes.TryGetValue(x.Id, out var user) && user.Opened)
                    .Select(ReadImage).ToList();
            });
        }

        /// <summary>
        /// The images that match the query; every image for a null or empty query.
        /// </summary>
        public List<IDBImageWrapper> GetRecentlyAddedImages(DBImageSelectWrapper query)
        {
            return Read(() =>
            {
                var ids = SelectImageIds(query, Tables.Images.Values);
                return Tables.Images.Values.Where(x => ids.Contains(x.Id)).Select(ReadImage).ToList();
            });
        }

        /// <summary>
        /// Those of the given images that match the query, read with their own attributes.
        /// </summary>
        public List<IDBImageWrapper> GetImagesInQuery(DBImageSelectWrapper query, List<IDBImageWrapper> images)
        {
            return Read(() =>
            {
                var ids = SelectImageIds(query, images);
                return images.Where(x => ids.Contains(x.Id)).ToList();
            });
        }

        public void RemoveImage(IDBImageWrapper image)
        {
            Write(() => RemoveImageRows(image.Id));
        }

        public void RemoveImages(List<IDBImageWrapper> images)
        {
            Write(() => images.ForEach(x => RemoveImageRows(x.Id)));
        }

        /// <summary>
        /// False when the image is not stored or another image of its path has that name.
        /// </summary>
        public bool RenameImage(IDBImageWrapper image, string newFileName)
        {
            return Write(() =>
            {
                if (!Tables.Images.TryGetValue(image.Id, out var stored)
                    || Tables.Images.Values.Any(x => x.PathId == stored.PathId && x.FileName == newFileName && x.Id != stored.Id))
                {
                    return false;
                }

                stored.FileName = newFileName;
                image.FileName = newFileName;
                return true;
            });
        }

        /// <summary>
        /// A new image in destPath with the source's attributes and edit states.
        /// </summary>
        public IDBImageWrapper CopyImageToFolder(IDBImageWrapper image, DBPathWrapper destPath, string destFileName, DBRefFolderWrapper destinationFolder)
        {
            return Write(() =>
            {
                if (!Tables.Images.TryGetValue(image.Id, out var source))
                {
                    return null;
                }

                var copy = Clone(source);
                copy.Id = NextId();
                copy.Guid = Guid.NewGuid().ToString();
                copy.PathId = destPath.Id;
                copy.FileName = destFileName;
                Tables.Images[copy.Id] = copy;
                if (Tables.UserAttributes.TryGetValue(source.Id, out var user))
                {
                    var userCopy = Clone(user);
                    userCopy.ImageId = copy.Id;
                    Tables.UserAttributes[copy.Id] = userCopy;
                }

                if (Tables.ExivAttributes.TryGetValue(source.Id, out var exiv))
                {
                    Tables.ExivAttributes[copy.Id] = Clone(exiv);
                }

                if (Tables.ImageStates.TryGetValue(source.Id, out var stateIds))
                {
                    Tables.ImageStates[copy.Id] = stateIds.ToList();
                }

                if (Tables.CurrentStates.TryGetValue(source.Id, out var currentId))
                {
                    Tables.CurrentStates[copy.Id] = currentId;
                }

                return ReadImage(copy);
            });
        }

        public void ChangeImagesFolder(List<IDBImageWrapper> images, DBPathWrapper destPath)
        {
            Write(() =>
            {
                foreach (var image in images)
                {
                    if (Tables.Images.TryGetValue(image.Id, out var stored))
                    {
                        stored.PathId = destPath.Id;
                        stored.FileName = image.FileName;
                        image.PathId = destPath.Id;
                    }
                }
            });
        }

        /// <summary>
        /// The highest import index and the latest import date of that import; (0, 0) without
        /// images.
        /// </summary>
        public DBImportInformationWrapper GetCurrentImportInfo()
        {
            return Read(() =>
            {
                if (Tables.Images.Count == 0)
                {
                    return new DBImportInformationWrapper(0, 0);
                }

                var index = Tables.Images.Values.Max(x => x.ImportIndex);
                return new DBImportInformationWrapper(index, Tables.Images.Values.Where(x => x.ImportIndex == index).Max(x => x.ImportDate));
            });
        }

        public void FetchImageAttributes(IDBImageWrapper image)
        {
            Read(() => FillAttributes(image));
        }

        public void FetchImagesAttributes(List<IDBImageWrapper> images)
        {
            Read(() => images.All(FillAttributes));
        }

        public void SetImageExivAttributes(IDBImageWrapper image, DBExivImgAttribWrapper exivAttributes)
        {
            SetImagesExivAttributes(new[] { new SetImageExivDTO(image, exivAttributes) });
        }

        public void SetImagesExivAttributes(IEnumerable<SetImageExivDTO> imagesExivAttributes)
        {
            Write(() =>
            {
                foreach (var dto in imagesExivAttributes)
                {
                    if (Tables.Images.TryGetValue(dto.Image.Id, out var stored))
                    {
                        stored.Width = dto.Image.Width;
                        stored.Height = dto.Image.Height;
                        Tables.ExivAttributes[dto.Image.Id] = Clone(dto.ExivAttributes) ?? new DBExivImgAttribWrapper();
                    }
                }
            });
        }

        public void SetImageUserAttributes(IDBImageWrapper image, IDBUserImgAttribWrapper userAttributes)
        {
            Write(() =>
            {
                userAttributes.ImageId = image.Id;
                StoreUserAttributes(userAttributes);
            });
        }

        /// <summary>
        /// Sets the attribute named attribute.Name to attribute.Value in every given record and
        /// stores them.
        /// </summary>
        public void SetImagesAttributes<T>(List<IDBUserImgAttribWrapper> userAttributes, IAttributeValue<T> attribute)
        {
            var property = typeof(IDBUserImgAttribWrapper).GetProperty(attribute.Name)
                ?? throw new DBCoreException("Unknown user attribute " + attribute.Name);
            Write(() =>
            {
                foreach (var attributes in userAttributes)
                {
                    property.SetValue(attributes, attribute.Value);
                    StoreUserAttributes(attributes);
                }
            });
        }

        public void UpdateImagesUserAttributes(List<IDBUserImgAttribWrapper> userAttributes)
        {
            Write(() => userAttributes.ForEach(StoreUserAttributes));
        }

        public Dictionary<long, DBExivImgAttribWrapper> GetAllImageExivAttributes()
        {
            return Read(() => Tables.ExivAttributes.ToDictionary(x => x.Key, x => Clone(x.Value)));
        }

        public Dictionary<long, IDBUserImgAttribWrapper> GetAllImageUserAttributes()
        {
            return Read(() => Tables.UserAttributes.ToDictionary(x => x.Key, x => (IDBUserImgAttribWrapper)Clone(x.Value)));
        }

        private DBImageWrapper AddImageRow(AddNewImageArgs args, long pathId)
        {
            var existing = Tables.Images.Values.FirstOrDefault(x => x.PathId == pathId && x.FileName == args.FileName);
            if (existing != null)
            {
                return existing;
            }

            var image = new DBImageWrapper
            {
                Id = NextId(),
                Guid = Guid.NewGuid().ToString(),
                PathId = pathId,
                FileName = args.FileName,
                FileSize = args.FileSize,
                Width = args.Width,
                Height = args.Height,
                CreationDate = args.CreationDate,
                ModificationDate = args.ModificationDate,
                ImportDate = args.UnixImportDate,
                ImportIndex = args.ImportIndex
            };
            Tables.Images[image.Id] = image;
            Tables.UserAttributes[image.Id] = new DBUserImgAttribWrapper { ImageId = image.Id };
            Tables.ExivAttributes[image.Id] = Clone(args.ExivAttributes) ?? new DBExivImgAttribWrapper();
            return image;
        }

        /// <summary>
        /// Removes the image with its attributes, state links and album links; its states become
        /// dangling.
        /// </summary>
        private void RemoveImageRows(long imageId)
        {
            Tables.Images.Remove(imageId);
            Tables.UserAttributes.Remove(imageId);
            Tables.ExivAttributes.Remove(imageId);
            Tables.ImageStates.Remove(imageId);
            Tables.CurrentStates.Remove(imageId);
            foreach (var imageIds in Tables.FilterImages.Values)
            {
                imageIds.Remove(imageId);
            }
        }

        /// <summary>
        /// A copy of the image row with copies of its attributes.
        /// </summary>
        private IDBImageWrapper ReadImage(DBImageWrapper stored)
        {
            var image = Clone(stored);
            FillAttributes(image);
            return image;
        }

        private bool FillAttributes(IDBImageWrapper image)
        {
            image.UserAttributes = Tables.UserAttributes.TryGetValue(image.Id, out var user)
                ? Clone(user)
                : new DBUserImgAttribWrapper { ImageId = image.Id };
            image.ExivAttributes = Tables.ExivAttributes.TryGetValue(image.Id, out var exiv)
                ? Clone(exiv)
                : new DBExivImgAttribWrapper();
            return true;
        }

        private void StoreUserAttributes(IDBUserImgAttribWrapper attributes)
        {
            if (!Tables.Images.ContainsKey(attributes.ImageId))
            {
                return;
            }

            Tables.UserAttributes[attributes.ImageId] = new DBUserImgAttribWrapper
            {
                ImageId = attributes.ImageId,
                Rating = attributes.Rating,
                Color = attributes.Color,
                Marker = attributes.Marker,
                Trash = attributes.Trash,
                IsLost = attributes.IsLost,
                Opened = attributes.Opened,
                EditDate = attributes.EditDate,
                TrashedDate = attributes.TrashedDate,
                OriginalPath = attributes.OriginalPath
            };
        }
    }
}
