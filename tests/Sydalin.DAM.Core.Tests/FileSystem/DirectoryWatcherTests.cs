/*
 * Checks a DirectoryWatcher set up over a fresh temp folder with the "*.*" filter,
 * create/delete/rename actions, a FolderWatcherContext and the ignore-paths provider. The
 * constructor wires its three events to handlers that add short text reports to a queue. Each test
 * changes files and calls WaitFor, which polls the queue. Dispose disposes the watcher, stops the
 * context and only then deletes the folder.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Sydalin.DAM.Core.Enums;
using Sydalin.DAM.Core.Models.FilesWatcher;
using Sydalin.DAM.Core.Models.FilesWatcher.Watchers;
using Sydalin.DAM.Core.Providers;
using Sydalin.DAM.Infrastructure.Interfaces;
using Xunit;

namespace Sydalin.DAM.Tests.FileSystem
{
    public class DirectoryWatcherTests : IDisposable
    {
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        private readonly IgnorePathsProvider _ignorePaths = new IgnorePathsProvider(new DAMCatalogPathsProvider());
        private readonly FolderWatcherContext _context = new FolderWatcherContext();
        /// <summary>
        /// The watcher's handlers fill this queue while the test thread reads it, so it is a
        /// concurrent queue.
        /// </summary>
        private readonly ConcurrentQueue<string> _reports = new ConcurrentQueue<string>();
        private readonly DirectoryWatcher _watcher;

        public DirectoryWatcherTests()
        {
            // Set up as RootFolderWatcher watches a library root.
            _watcher = new DirectoryWatcher(_folder, "*.*", WatcherActionEnum.CreateDeleteRename, _context, _ignorePaths);
            _watcher.FileCreated += path => _reports.Enqueue("created " + Path.GetFileName(path));
            _watcher.FileRenamed += (oldPath, newPath) => _reports.Enqueue($"renamed {Path.GetFileName(oldPath)} {Path.GetFileName(newPath)}");
            _watcher.FileDeleted += path => _reports.Enqueue("deleted " + Path.GetFileName(path));
        }

        public void Dispose()
        {
            _watcher.Dispose();
            _context.Stop();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void ReportsACreatedRenamedAndDeletedFile()
        {
            var path = Path.Combine(_folder, "a.jpg");
            File.WriteAllText(path, "image");
            WaitFor("created a.jpg");
            // rename returns 0 on success, so a failed rename stops the test here rather than as a
            // five-second timeout in WaitFor.
            Assert.Equal(0, rename(path, Path.Combine(_folder, "b.jpg")));
            WaitFor("renamed a.jpg b.jpg");
            File.Delete(Path.Combine(_folder, "b.jpg"));
            WaitFor("deleted b.jpg");
        }

        [Fact]
        public void ChangesToLockedAndIgnoredPathsAreNotReported()
        {
            var locked = Path.Combine(_folder, "locked.jpg");
            _ignorePaths.LockPaths(new[] { locked });
            File.WriteAllText(locked, "image");
            File.WriteAllText(Path.Combine(_folder, "x.tmp"), "temp");
            File.WriteAllText(Path.Combine(_folder, "last.jpg"), "image");

            // last.jpg is written after the locked and .tmp files, so once its report arrives the
            // earlier writes have had their chance to report, and the queue must hold only this
            // one entry.
            WaitFor("created last.jpg");
            Assert.Equal(new[] { "created last.jpg" }, _reports.ToArray());
        }

        [Fact]
        public void AHandlerThatThrowsDoesNotStopTheEventsAfterIt()
        {
            // This handler is added after the constructor's, so the bad.jpg report is queued
            // before it throws; next.jpg being reported afterwards shows the watcher keeps raising
            // events.
            _watcher.FileCreated += path =>
            {
                if (path.EndsWith("bad.jpg")) throw new IOException("handler failed");
            };
            File.WriteAllText(Path.Combine(_folder, "bad.jpg"), "image");
            WaitFor("created bad.jpg");
            File.WriteAllText(Path.Combine(_folder, "next.jpg"), "image");
            WaitFor("created next.jpg");
        }

        /// <summary>
        /// A rename as a file manager does it: Mono's File.Move links and unlinks, which inotify
        /// reports as a new file and a deleted one.
        /// </summary>
        [DllImport("libc", SetLastError = true)]
        private static extern int rename(string oldPath, string newPath);

        private void WaitFor(string report)
        {
            var watch = Stopwatch.StartNew();
            // The queue is polled every 20 ms for up to five seconds; the Assert.Contains that
            // follows fails with the queue's contents if the report never came.
            while (!_reports.Contains(report) && watch.Elapsed < TimeSpan.FromSeconds(5))
            {
                Thread.Sleep(20);
            }

            Assert.Contains(report, _reports.ToArray());
        }
    }
}
