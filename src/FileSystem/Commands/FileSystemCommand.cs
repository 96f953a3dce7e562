using System;
using System.Collections.Generic;
using Common.Core.Interfaces;
using Common.Infrastructure.Extensions;
using Sydalin.DAM.Core.Interfaces;

namespace Sydalin.DAM.Core.FileSystem.Commands
{
    /// <summary>
    /// Base of the disk commands. The paths a command touches are locked in the ignore-paths
    /// provider while it works, so the file watcher skips the command's own changes. They are
    /// unlocked when the command is disposed, which callers do with a using block.
    /// </summary>
    public abstract class FileSystemCommand : IDisposable
    {
        private readonly IIgnorePathsProvider _ignorePathsProvider;
        private readonly List<string> _lockedPaths = new List<string>();

        protected FileSystemCommand(IIgnorePathsProvider ignorePathsProvider, ITaskManager taskManager)
        {
            _ignorePathsProvider = ignorePathsProvider.OrThrowIfNull(nameof(ignorePathsProvider));
        }

        protected void LockPaths(IEnumerable<string> paths)
        {
            var list = new List<string>(paths);
            _ignorePathsProvider.LockPaths(list);
            _lockedPaths.AddRange(list);
        }

        public void Dispose()
        {
            if (_lockedPaths.Count > 0)
            {
                _ignorePathsProvider.UnlockPaths(_lockedPaths);
                _lockedPaths.Clear();
            }
        }
    }
}
