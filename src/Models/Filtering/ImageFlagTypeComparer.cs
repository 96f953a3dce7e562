/*
 * Orders image flag values for sorting: None comes before any other value, Reject before Flag, and
 * any other pair of distinct values counts as equal.
 */
using Sydalin.DAM.Infrastructure.Enums;
using System.Collections.Generic;

namespace Sydalin.DAM.Core.Models.Filtering
{
    public class ImageFlagTypeComparer : IComparer<ImageFlagType>
    {
        #region Public Methods

        public int Compare(ImageFlagType x, ImageFlagType y)
        {
            if (x == y)
            {
                return 0;
            }

            if (x == ImageFlagType.None)
            {
                return -1;
            }

            if (y == ImageFlagType.None)
            {
                return 1;
            }

            // Reached only when the values differ and neither is None; for example, Compare(Flag,
            // Reject) gives 1 and Compare(Reject, Flag) gives -1.
            switch (x)
            {
                case ImageFlagType.Flag:
                    if (y == ImageFlagType.Reject)
                    {
                        return 1;
                    }

                    break;
                case ImageFlagType.Reject:
                    if (y == ImageFlagType.Flag)
                    {
                        return -1;
                    }

                    break;
            }
            
            return 0;
        }

        #endregion
    }
}
