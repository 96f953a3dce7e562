using System;
using System.IO;
using System.Linq;
using Common.Core.Managers;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Prism.Events;
using Sydalin.DAM.Core;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Infrastructure.Interfaces;
using Unity;
using Xunit;

namespace Sydalin.DAM.Tests.Catalog
{
    /// <summary>
    /// Backing up a catalog that is not the open one copies the file, so no catalog is opened.
    /// </summary>
    [Collection(SharedDamState.Name)]
    public class BackupManagerTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "dam-backup-" + Path.GetRandomFileName());
        private readonly string _backups;
        private readonly string _catalog;
        private readonly long _maxSize;
        private readonly DBManager _dbManager;
        private readonly BackupManager _manager;

        public BackupManagerTests()
        {
            _backups = Path.Combine(_folder, "Backups");
            _catalog = Path.Combine(_folder, "Catalog.db");
            Directory.CreateDirectory(_backups);
            File.WriteAllBytes(_catalog, new byte[100]);
            _maxSize = SharedDamState.Settings().MaxCacheBackupsSizeInBytes;
            if (!IOContainer.Instance.IsRegistered<IEventMediatorContainer>())
            {
                IOContainer.Instance.RegisterInstance<IEventMediatorContainer>(new EventMediatorContainer());
            }

            var paths = new DAMPathsProvider(_folder);
            var controller = new DAMController(new TaskManager());
            var context = new DBContext(controller, paths.CatalogPathsProvider, new RuntimeInfoProvider(new Version(1, 0)), new CatalogsHistoryManager(new EventAggregator()));
            _dbManager = new DBManager(controller, context);
            _manager = new BackupManager(_dbManager, paths);
        }

        public void Dispose()
        {
            SharedDamState.Settings().MaxCacheBackupsSizeInBytes = _maxSize;
            _dbManager.Dispose();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void BackupCopiesTheCatalogAndPrunesTheOldestBackupsBeyondTheSizeLimit()
        {
            File.WriteAllBytes(Path.Combine(_backups, "1000.backup"), new byte[100]);
            File.WriteAllBytes(Path.Combine(_backups, "2000.backup"), new byte[100]);
            WriteFolder("1500.states", 10);
            WriteFolder("2500.resources", 10);
            SharedDamState.Settings().MaxCacheBackupsSizeInBytes = 250;
            _manager.UpdateBackupStorage(_folder);

            _manager.BackupCatalog(_catalog);

            var files = Directory.GetFiles(_backups, "*.backup").Select(Path.GetFileName).ToList();
            Assert.Equal(2, files.Count);
            Assert.Contains("2000.backup", files);
            Assert.Equal(100, new FileInfo(Path.Combine(_backups, files.Single(n => n != "2000.backup"))).Length);
            Assert.False(Directory.Exists(Path.Combine(_backups, "1500.states")));
            Assert.True(Directory.Exists(Path.Combine(_backups, "2500.resources")));
        }

        [Fact]
        public void NewestBackupIsKeptEvenOverTheLimitAndAMissingCatalogIsNotBackedUp()
        {
            File.WriteAllBytes(Path.Combine(_backups, "1000.backup"), new byte[100]);
            WriteFolder("2500.resources", 10);
            SharedDamState.Settings().MaxCacheBackupsSizeInBytes = 0;
            _manager.UpdateBackupStorage(_folder);

            _manager.BackupCatalog(Path.Combine(_folder, "Missing.db"));
            Assert.True(File.Exists(Path.Combine(_backups, "1000.backup")));

            _manager.BackupCatalog(_catalog);

            var newest = Assert.Single(Directory.GetFiles(_backups, "*.backup"));
            Assert.NotEqual("1000.backup", Path.GetFileName(newest));
            Assert.Empty(Directory.GetDirectories(_backups));
        }

        private void WriteFolder(string name, int size)
        {
            var folder = Path.Combine(_backups, name);
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, "data.bin"), new byte[size]);
        }
    }
}
