using System;
using System.IO;
using Common.Core.Interfaces;
using Common.Infrastructure.Logics.Loggers;
using Sydalin.DAM.Core.Interfaces;

namespace Sydalin.DAM.Core.FileSystem.Commands
{
    /// <summary>
    /// Creates a directory at the wanted path, or at "path (2)", "path (3)", ... when it is taken.
    /// Execute returns the created path, or an empty string on failure.
    /// </summary>
    public class NewSubfolderCommand : FileSystemCommand
    {
        private readonly string _path;

        public NewSubfolderCommand(IIgnorePathsProvider ignorePathsProvider, ITaskManager taskManager, string path)
            : base(ignorePathsProvider, taskManager)
        {
            _path = path;
        }

        public string Execute()
        {
            var path = _path;
            for (var i = 2; Directory.Exists(path) || File.Exists(path); i++)
            {
                path = $"{_path} ({i})";
            }

            LockPaths(new[] { path });
            try
            {
                Directory.CreateDirectory(path);
                return path;
            }
            catch (Exception e)
            {
                Log.Warning(e);
                return string.Empty;
            }
        }
    }
}
