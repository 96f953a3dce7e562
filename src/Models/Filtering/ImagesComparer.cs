/*
 * Orders images by one SortSettingsDataModel. The sort type picks the primary key, ties fall back
 * to capture time and then file name, and the direction flips the final result. Flag types are
 * ordered by a separate ImageFlagTypeComparer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Sydalin.DAM.Infrastructure.DataModels;

namespace Sydalin.DAM.Core.Models.Filtering
{
    public class ImagesComparer : IComparer<IDAMImageModel>
    {
        readonly SortSettingsDataModel _sortSettings;
        readonly ImageFlagTypeComparer _flagTypeComparer;

        public ImagesComparer(SortSettingsDataModel sortSettings)
        {
            _sortSettings = sortSettings;
            _flagTypeComparer = new ImageFlagTypeComparer();
        }

        public int Compare(IDAMImageModel x, IDAMImageModel y)
        {
            // If either argument is null the result is -1, returned before the sort type or
            // direction is applied.
            if (x == null || y == null)
            {
                return -1;
            }

            int result;
            switch (_sortSettings.SortType)
            {
                case Infrastructure.Enums.SortTypeEnum.ByDate:
                    result = CompareByTime(x, y);
                    break;
                case Infrastructure.Enums.SortTypeEnum.ByLastModifiedDate:
                    result = x.LastEditTimestamp.CompareTo(y.LastEditTimestamp);
                    break;
                case Infrastructure.Enums.SortTypeEnum.ByImportDate:
                    result = x.ImportDate.CompareTo(y.ImportDate);
                    break;
                case Infrastructure.Enums.SortTypeEnum.ByRating:
                    result = x.Rating.CompareTo(y.Rating);
                    break;
                case Infrastructure.Enums.SortTypeEnum.ByFlagType:
                    result = _flagTypeComparer.Compare(x.ImageFlag, y.ImageFlag);
                    break;
                case Infrastructure.Enums.SortTypeEnum.ByColorMark:
                    result = x.ColorType.CompareTo(y.ColorType);
                    break;
                case Infrastructure.Enums.SortTypeEnum.ByName:
                    result = CompareByName(x, y);
                    break;
                case Infrastructure.Enums.SortTypeEnum.ByExtension:
                    result = CompareByExtension(x, y);
                    break;
                case Infrastructure.Enums.SortTypeEnum.BySize:
                    result = x.Size.CompareTo(y.Size);
                    break;
                case Infrastructure.Enums.SortTypeEnum.ByTrashedDate:
                    // The arguments are swapped, so in ascending direction the most recently
                    // trashed image comes first.
                    result = y.TrashedDate.CompareTo(x.TrashedDate);
                    break;
                // A sort type not listed here gives -1, so no tie-break runs; the direction still
                // flips it.
                default:
                    result = -1;
                    break;
            }

            // Ties are broken by capture time, then by ordinal file name. For example, in ByRating
            // two 3-star images are ordered by CaptureTime.
            if (result == 0)
            {
                result = CompareByTime(x, y);
                if (result == 0)
                {
                    result = CompareByName(x, y);
                }
            }

            // Descending negates the whole result, tie-breaks included, so ties on the primary key
            // are reversed too.
            if (_sortSettings.SortDirection == ListSortDirection.Descending)
            {
                result *= -1;
            }

            return result;
        }

        private static int CompareByExtension(IDAMImageModel x, IDAMImageModel y)
        {
            // An ordinal compare is case-sensitive: "JPG" sorts before "jpg" because uppercase
            // letters have lower code points.
            return string.Compare(x.GetFileExtension(), y.GetFileExtension(), StringComparison.Ordinal);
        }

        private static int CompareByTime(IDAMImageModel x, IDAMImageModel y)
        {
            return x.CaptureTime.CompareTo(y.CaptureTime);
        }

        private static int CompareByName(IDAMImageModel x, IDAMImageModel y)
        {
            return string.Compare(x.GetFileName(), y.GetFileName(), StringComparison.Ordinal);
        }
    }
}
