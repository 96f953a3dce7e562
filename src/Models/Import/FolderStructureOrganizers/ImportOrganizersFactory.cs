/*
 * Builds the organizer for an import from two user choices: whether files are copied or moved, and
 * how destination folders are laid out. Each call returns new instances, and unknown enum values
 * throw ArgumentOutOfRangeException.
 */
using Common.Core.Interfaces;
using Common.Infrastructure.Extensions;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Models.Import.ImportActions;
using Sydalin.DAM.Infrastructure.Enums.Import;
using System;

namespace Sydalin.DAM.Core.Models.Import.FolderStructureOrganizers
{
    public class ImportOrganizersFactory
    {
        private readonly INodeManager _nodeManager;
        private readonly IExifLoader _exifLoader;

        internal ImportOrganizersFactory(IExifLoader exifLoader, INodeManager nodeManager)
        {
            _exifLoader = exifLoader.OrThrowIfNull(nameof(exifLoader));
            _nodeManager = nodeManager.OrThrowIfNull(nameof(nodeManager));
        }

        public IFolderStructureOrganizer GetImagesOrganizer(OrganizeFoldersType organizeFoldersType, ImportImageActionType actionType, bool includeSubfolders)
        {
            IImportImageAction imageAction;

            // The action is chosen first, so an invalid action type throws even when the layout
            // type is valid.
            switch (actionType)
            {
                case ImportImageActionType.Copy:
                    imageAction = new CopyImageAction();
                    break;
                case ImportImageActionType.Move:
                    imageAction = new MoveImageAction();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(actionType), actionType, null);
            }
            
            // Every organizer gets the same loader and node manager held by the factory, plus the
            // action built above and the subfolder choice.
            switch (organizeFoldersType)
            {
                case OrganizeFoldersType.OneDestinationFolder:
                {
                    return new OneFolderStructureOrganizer(_exifLoader, imageAction, _nodeManager, includeSubfolders); 
                }
                case OrganizeFoldersType.ExistingStructure:
                    return new ExistingStructureOrganizer(_exifLoader, imageAction, _nodeManager, includeSubfolders);
                case OrganizeFoldersType.YearMonthDay:
                {
                    return new YearMonthDayStructureOrganizer(_exifLoader, imageAction, _nodeManager, includeSubfolders);
                }
                case OrganizeFoldersType.YearMonth:
                {
                    return new YearMonthStructureOrganizer(_exifLoader, imageAction, _nodeManager, includeSubfolders);
                }
                default:
                    throw new ArgumentOutOfRangeException(nameof(organizeFoldersType), organizeFoldersType, null);
            }
        }
    }
}
