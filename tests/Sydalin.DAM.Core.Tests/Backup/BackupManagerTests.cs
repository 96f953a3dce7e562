/*
 * Tests BackupManager against a random temp folder. Each test fills a Backups subfolder with
 * ten-digit-named ".backup" files and ".states" folders and writes a catalog file. It then sets
 * the byte limit in the process-wide DAM settings and either calls UpdateBackupStorage before
 * BackupCatalog or calls TryRestoreCatalog straight away, and checks what is left on disk. The
 * constructor registers the event mediator and settings only when they are absent and records the
 * current limit. Dispose puts that limit back and deletes the whole temp folder.
 */
using System;
using System.IO;
using System.Linq;
using Common.Core.Managers;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Sydalin.DAM.Core;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Core.Settings;
using Sydalin.DAM.Infrastructure.Interfaces;
using Unity;
using Xunit;

namespace Sydalin.DAM.Tests.Backup
{
    /// <summary>
    /// xUnit makes a new instance for every test and calls Dispose after it, so each test gets its
    /// own folder and a fresh manager.
    /// </summary>
    public class BackupManagerTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string _backups;
        private readonly string _catalog;
        /// <summary>
        /// The limit sits on process-wide settings, so it is saved here; otherwise a later test
        /// would inherit 250 or 1.
        /// </summary>
        private readonly long _savedLimit;
        private readonly BackupManager _manager;

        public BackupManagerTests()
        {
            _backups = Path.Combine(_folder, "Backups");
            _catalog = Path.Combine(_folder, "catalog.db");
            Directory.CreateDirectory(_backups);
            var container = IOContainer.Instance;
            // IOContainer.Instance is process-wide and other test classes may already have
            // registered these, so a second registration is skipped.
            if (!container.IsRegistered<IEventMediatorContainer>())
            {
                container.RegisterInstance<IEventMediatorContainer>(new EventMediatorContainer());
            }

            if (!container.IsRegistered<IDAMSettings>())
            {
                container.RegisterInstance<IDAMSettings>(new DAMSettings(new DAMStateSettingsDummy()));
            }

            _savedLimit = SettingsProvider.DAMSettings.MaxCacheBackupsSizeInBytes;
            var paths = new DAMPathsProvider(_folder);
            _manager = new BackupManager(new DBManagerFake(new DAMController(new TaskManager())), paths);
        }

        public void Dispose()
        {
            SettingsProvider.DAMSettings.MaxCacheBackupsSizeInBytes = _savedLimit;
            Directory.Delete(_folder, true);
        }

        private void Write(string relativePath, string text)
        {
            var path = Path.Combine(_backups, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        private string[] BackupNames()
        {
            // Sorting by name puts the equal-length numeric names oldest first, so the assertions
            // can rely on positions.
            return Directory.EnumerateFileSystemEntries(_backups).Select(Path.GetFileName).OrderBy(x => x).ToArray();
        }

        [Fact]
        public void ABackupIsWrittenAndTheOldestPrunedOnceOverTheSizeLimit()
        {
            // Sizes: catalog 100, two backups of 100 each, two state files of 10 each.
            File.WriteAllText(_catalog, new string('c', 100));
            Write("1000000000.backup", new string('a', 100));
            Write("1100000000.backup", new string('b', 100));
            Write(Path.Combine("1000000001.states", "x.step"), "0123456789");
            Write(Path.Combine("1200000000.states", "y.step"), "0123456789");
            // Trace: 100+100+10+10 already stored plus the new 100 makes 320, over 250. Dropping
            // 1000000000.backup leaves 220, and the test expects 1000000001.states, which falls
            // between that backup and the next, to go with it, leaving 210.
            SettingsProvider.DAMSettings.MaxCacheBackupsSizeInBytes = 250;
            // Called once the files and limit are in place, so the backup folder is read with them
            // present.
            _manager.UpdateBackupStorage(_folder);

            _manager.BackupCatalog(_catalog);

            var names = BackupNames();
            Assert.Equal(new[] { "1100000000.backup", "1200000000.states" }, names.Take(2));
            // The new backup's name is not fixed in advance, so only its extension and its copied
            // content are checked.
            var newest = Assert.Single(names.Skip(2));
            Assert.EndsWith(".backup", newest);
            Assert.Equal(new string('c', 100), File.ReadAllText(Path.Combine(_backups, newest)));
        }

        [Fact]
        public void TheNewestBackupIsKeptEvenOverTheLimitAndAMissingCatalogIsSkipped()
        {
            File.WriteAllText(_catalog, new string('c', 100));
            Write("1000000000.backup", new string('a', 100));
            Write("1100000000.backup", new string('b', 100));
            // A 1-byte limit is smaller than any single backup, so this test shows the newest
            // backup is kept anyway.
            SettingsProvider.DAMSettings.MaxCacheBackupsSizeInBytes = 1;
            _manager.UpdateBackupStorage(_folder);

            // A catalog path that does not exist adds no backup and prunes nothing; both old
            // backups remain.
            _manager.BackupCatalog(Path.Combine(_folder, "missing.db"));
            Assert.Equal(2, BackupNames().Length);

            _manager.BackupCatalog(_catalog);
            // With the real catalog, both older backups go and only the new one, holding the
            // catalog's text, is left.
            Assert.Equal(new string('c', 100), File.ReadAllText(Path.Combine(_backups, Assert.Single(BackupNames()))));
        }

        [Fact]
        public void RestoreAtStartUpCopiesTheNewestBackupAndBringsBackLaterStates()
        {
            // As at start-up, the restore runs before anything has read the backup folder.
            File.WriteAllText(_catalog, "broken");
            // The files are written out of order, so the newest (1700000000) is picked by its
            // name, not by write order.
            Write("1000000000.backup", "old");
            Write("1700000000.backup", "newest");
            Write("1600000000.backup", "older");
            Write("1500000000.backup", "oldish");
            Write(Path.Combine("1100000000.states", "early.step"), "e");
            Write(Path.Combine("1700003600.states", "late.step"), "l");

            // Returns true, overwrites the catalog with the newest backup, and gets the preview
            // database path as its second argument.
            Assert.True(_manager.TryRestoreCatalog(_catalog, Path.Combine(_folder, "preview.db")));

            Assert.Equal("newest", File.ReadAllText(_catalog));
            Assert.True(File.Exists(Path.Combine(_folder, "CacheDocuments", "late.step")));
            // State folders named later than the restored backup are moved into CacheDocuments and
            // removed from Backups; earlier ones stay where they are.
            Assert.False(Directory.Exists(Path.Combine(_backups, "1700003600.states")));
            Assert.True(File.Exists(Path.Combine(_backups, "1100000000.states", "early.step")));
        }
    }
}
