using System;
using System.Collections.Generic;
using System.Linq;
using Common.Core.Helpers;
using Common.Core.Interfaces;
using Common.Infrastructure.Logics.Loggers;
using Sydalin.DAM.Core.Interfaces;

namespace Sydalin.DAM.Core.FileSystem.Commands
{
    /// <summary>
    /// Moves files to the recycle bin, from where the user can restore them. A file that fails is
    /// logged and the others still go.
    /// </summary>
    public class MoveFilesToRecycleBinCommand : FileSystemCommand
    {
        private readonly List<string> _paths;

        public MoveFilesToRecycleBinCommand(IIgnorePathsProvider ignorePathsProvider, ITaskManager taskManager, IEnumerable<string> paths)
            : base(ignorePathsProvider, taskManager)
        {
            _paths = paths.ToList();
        }

        public void Execute()
        {
            LockPaths(_paths);
            foreach (var path in _paths)
            {
                try
                {
                    CommonHelper.MoveToRecycleBin(path);
                }
                catch (Exception e)
                {
                    Log.Warning(e);
                }
            }
        }
    }
}
