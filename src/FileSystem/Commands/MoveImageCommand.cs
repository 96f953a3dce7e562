using System;
using System.IO;
using Common.Core.Helpers;
using Common.Core.Interfaces;
using Common.Infrastructure.Logics.Loggers;
using Sydalin.DAM.Core.Interfaces;

namespace Sydalin.DAM.Core.FileSystem.Commands
{
    /// <summary>
    /// Moves one image file. When the wanted name is taken, the next free name is used. Execute
    /// returns the path actually written, or an empty string when the file was not moved.
    /// </summary>
    public class MoveImageCommand : FileSystemCommand
    {
        private readonly string _location;
        private readonly string _newLocation;

        public MoveImageCommand(IIgnorePathsProvider ignorePathsProvider, ITaskManager taskManager, string location, string newLocation)
            : base(ignorePathsProvider, taskManager)
        {
            _location = location;
            _newLocation = newLocation;
        }

        public string Execute()
        {
            if (!File.Exists(_location) || string.Equals(_location, _newLocation, StringComparison.OrdinalIgnoreCase))
            {
                return string.Empty;
            }

            var destination = File.Exists(_newLocation) ? FileOperationsHelper.NextAvailableFilePath(_newLocation) : _newLocation;
            LockPaths(new[] { _location, destination });
            try
            {
                File.Move(_location, destination);
                return destination;
            }
            catch (Exception e)
            {
                Log.Warning(e);
                return string.Empty;
            }
        }
    }
}
