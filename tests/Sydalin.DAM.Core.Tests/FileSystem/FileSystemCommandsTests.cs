/*
 * Tests the file system commands on a random temp folder: moving an image onto a taken name,
 * numbering a new subfolder, moving and renaming folders, and sending files to the recycle bin.
 * The commands, whether built by FileSystemManager or directly, share _ignorePaths. While a
 * command is alive its paths are locked, so IsPathAvailable returns false for them, and Dispose
 * unlocks them. Each command therefore runs inside a using block.
 */
using System;
using System.IO;
using Common.Core.Managers;
using Sydalin.DAM.Core.FileSystem.Commands;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Core.Providers;
using Sydalin.DAM.Infrastructure.Interfaces;
using Xunit;

namespace Sydalin.DAM.Tests.FileSystem
{
    public class FileSystemCommandsTests : IDisposable
    {
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        /// <summary>
        /// No catalog path is set, so only the commands' locks decide availability under the temp
        /// folder.
        /// </summary>
        private readonly IgnorePathsProvider _ignorePaths = new IgnorePathsProvider(new DAMCatalogPathsProvider());
        private readonly FileSystemManager _manager;

        public FileSystemCommandsTests()
        {
            _manager = new FileSystemManager(_ignorePaths, new TaskManager());
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void MoveImageTakesTheNextFreeNameAndLocksBothPathsUntilDisposed()
        {
            var source = File(Path.Combine("a", "p.jpg"), "image");
            var target = File(Path.Combine("b", "p.jpg"), "other");
            // The target name is taken, so " (1)" is appended before the extension.
            var expected = Path.Combine(_folder, "b", "p (1).jpg");

            using (var command = new MoveImageCommand(_ignorePaths, new TaskManager(), source, target))
            {
                Assert.Equal(expected, command.Execute());
                Assert.False(_ignorePaths.IsPathAvailable(source));
                // The locks cover both the source and the name actually chosen, not only the
                // requested target.
                Assert.False(_ignorePaths.IsPathAvailable(expected));
            }

            Assert.True(_ignorePaths.IsPathsAvailable(source, expected));
            Assert.False(System.IO.File.Exists(source));
            Assert.Equal("image", System.IO.File.ReadAllText(expected));
            // The file already at the target is left untouched.
            Assert.Equal("other", System.IO.File.ReadAllText(target));
        }

        [Fact]
        public void NewSubfolderTakesTheNextFreeNumberedName()
        {
            var path = Path.Combine(_folder, "New");
            Directory.CreateDirectory(path);
            // "New" exists as a folder and "New (2)" as a file; the expected " (3)" shows that a
            // file takes a name just as a folder does.
            File("New (2)", "a file takes the name too");

            using (var command = _manager.CreateNewSubfolderCommand(path))
            {
                Assert.Equal(path + " (3)", command.Execute());
            }

            Assert.True(Directory.Exists(path + " (3)"));
        }

        [Fact]
        public void FolderMovesAndRenamesButNeverOntoAnExistingFolder()
        {
            File(Path.Combine("src", "sub", "p.jpg"), "image");
            Directory.CreateDirectory(Path.Combine(_folder, "taken"));
            var moved = Path.Combine(_folder, "moved");

            using (var command = _manager.CreateMoveDirectoryCommand(Path.Combine(_folder, "src"), moved, false))
            {
                Assert.Equal(moved, command.Execute());
            }

            using (var command = _manager.CreateRenameDirectoryCommand(moved, "taken"))
            {
                // Renaming onto an existing folder returns an empty string and leaves "moved" in
                // place for the next rename.
                Assert.Equal(string.Empty, command.Execute());
            }

            using (var command = _manager.CreateRenameDirectoryCommand(moved, "renamed"))
            {
                Assert.Equal(Path.Combine(_folder, "renamed"), command.Execute());
            }

            Assert.True(System.IO.File.Exists(Path.Combine(_folder, "renamed", "sub", "p.jpg")));
            Assert.False(Directory.Exists(Path.Combine(_folder, "src")));
            Assert.False(Directory.Exists(moved));
        }

        [Fact]
        public void FilesLeaveTheFolderForTheRecycleBinAndAMissingOneDoesNotStopTheRest()
        {
            // The recycle bin is kept under the test folder, not the user's.
            var dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            // The variable is process-wide, so its old value is put back in finally.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(_folder, "data"));
            try
            {
                var file = File("p.jpg", "image");
                // The missing path comes first; the real file is still expected to be moved.
                using (var command = _manager.CreateMoveFilesToRecycleBinCommand(new[] { Path.Combine(_folder, "missing.jpg"), file }))
                {
                    command.Execute();
                    Assert.False(_ignorePaths.IsPathAvailable(file));
                }

                Assert.False(System.IO.File.Exists(file));
                Assert.True(_ignorePaths.IsPathAvailable(file));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
            }
        }

        /// <summary>
        /// Named File, this helper hides System.IO.File, which is why calls elsewhere spell out the
        /// full name.
        /// </summary>
        private string File(string relative, string text)
        {
            var path = Path.Combine(_folder, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            System.IO.File.WriteAllText(path, text);
            return path;
        }
    }
}
