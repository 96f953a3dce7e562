/*
 * Treats two FileSystemInfo objects as equal when their full paths match ignoring case, with a
 * matching case-insensitive hash so they work as dictionary keys.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Sydalin.DAM.Core.Comparers
{
    public class FileSystemInfoEqualityComparer<T> : IEqualityComparer<T>
        where T : FileSystemInfo
    {
        public bool Equals(T x, T y)
        {
            return string.Compare(x?.FullName, y?.FullName, StringComparison.OrdinalIgnoreCase) == 0;
        }

        public int GetHashCode(T systemInfo)
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(systemInfo.FullName);
        }
    }
}
