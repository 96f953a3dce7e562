/*
 * Acts as this module's migrator, and most of its members do no migration work. It reports that no
 * migration occurred and returns ready-made results without touching any catalog. The only work is
 * migrating resources on first launch. That work is started on the thread pool and not awaited, so
 * MigrateSettings returns before it finishes and the caller never observes an exception from it.
 */
using System.Threading.Tasks;
using Common.Infrastructure.DataModels.Migration;
using Common.Infrastructure.Enums.Migration;
using Common.Infrastructure.Interfaces.Migration;
using Sydalin.DAM.Core.Helpers;
using Sydalin.DAM.Core.Settings;
using Unity;

namespace Sydalin.DAM.Core.Migration
{
    public class DAMMigrator : IMigrator
    {
        private readonly IDAMSettings _settings;

        /// <summary>
        /// Constant false, whatever MigrateSettings started.
        /// </summary>
        public bool HasMigrationOccurred => false;

        [InjectionConstructor]
        public DAMMigrator(IDAMSettings settings) => _settings = settings;

        public void MigrateSettings()
        {
            if (_settings.IsFirstLaunch)
            {
                Task.Run(() => MigrationHelper.MigrateResources());
            }
        }

        public Task<MigrationResult> MigrateInitialCatalogAsync() =>
            Task.FromResult(new MigrationResult(MigrationStatus.Success));

        /// <summary>
        /// Echoes the requested path back with the CatalogSelected status; the path is neither
        /// checked nor opened here.
        /// </summary>
        public Task<MigrationResult> MigrateCatalogAsync(string newCatalogFilePath) =>
            Task.FromResult(new MigrationResult(MigrationStatus.CatalogSelected, newCatalogFilePath));
    }
}
