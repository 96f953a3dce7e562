/*
 * Bit flags for watcher actions, one bit each, plus masks combining several; All sets all four
 * bits, value 15.
 */
using System;

namespace Sydalin.DAM.Core.Enums
{
    [Flags]
    public enum WatcherActionEnum
    {
        Change = 1 << 0,
        Create = 1 << 1,
        Delete = 1 << 2,
        Rename = 1 << 3,
        DeleteRename = Delete | Rename,
        CreateDeleteRename = Create | Delete | Rename,
        All = Create | Change | Delete | Rename,
    }
}
