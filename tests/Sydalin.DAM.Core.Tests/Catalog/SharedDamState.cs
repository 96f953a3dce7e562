using System;
using Common.Core.Interfaces;
using Common.Core.Interfaces.Filters;
using Common.Core.Interfaces.History;
using Common.Core.Managers;
using Common.Core.Utils;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Image;
using Common.Infrastructure.Mediators;
using Prism.Events;
using Sydalin.DAM.Core;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Logics.Models;
using Sydalin.DAM.Core.Managers;
using Sydalin.DAM.Core.Mediators;
using Sydalin.DAM.Core.Models.Preview;
using Sydalin.DAM.Core.Settings;
using Sydalin.DAM.Example;
using Sydalin.DAM.Infrastructure.Interfaces;
using Unity;
using Xunit;

// The tests share process-wide state (the container, settings, navigation, commands), so they run
// one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Sydalin.DAM.Tests.Catalog
{
    /// <summary>
    /// The process-wide state these tests share: the DAM settings behind SettingsProvider (kept in
    /// memory: a state settings object without a file path saves nothing) and the registered
    /// command container. Classes that touch them run in one collection, one at a time.
    /// </summary>
    internal static class SharedDamState
    {
        public const string Name = "DAM process-wide state";
        private static readonly object _sync = new object();

        public static IDAMSettings Settings()
        {
            lock (_sync)
            {
                if (!IOContainer.Instance.IsRegistered<IDAMSettings>())
                {
                    IOContainer.Instance.RegisterInstance<IDAMSettings>(new DAMSettings(new DAMStateSettings()));
                }
            }

            return SettingsProvider.DAMSettings;
        }

        /// <summary>
        /// A new container with the example's registrations over the data folder and DBManagerFake
        /// as the catalog, with the process-wide state the library reads.
        /// </summary>
        public static IUnityContainer Registered(string dataFolder, IDBManager dbManager = null)
        {
            Settings();
            Commands();
            lock (_sync)
            {
                // Nodes and the backup service take the image events from the process-wide container.
                if (!IOContainer.Instance.IsRegistered<IEventMediatorContainer>())
                {
                    IOContainer.Instance.RegisterInstance<IEventMediatorContainer>(new EventMediatorContainer());
                }
            }

            var container = new UnityContainer();
            Program.Register(container, dataFolder);
            container.RegisterInstance(dbManager ?? new DBManagerFake(new DAMController(new TaskManager())));
            // Unity reads every property of PreviewGetter, and one of them is of a WPF type that
            // Mono can't load, so the getter is made here from the same registrations.
            container.RegisterFactory<IPreviewGetter>(c => new PreviewGetter(c.Resolve<ICacheManager>(), c.Resolve<IDAMCatalogPathsProvider>(),
                c.Resolve<IPreviewLoader>(), c.Resolve<IFiltersInfo>(), c.Resolve<IWorkspacesList>(), c.Resolve<IPreviewMemoryCache>(),
                c.Resolve<IPreviewDiskCacheManager>(), c.Resolve<IResultFactory>(), c.Resolve<IFiltersGroupFactory>(),
                c.Resolve<IHistoryStateLoader>(), c.Resolve<IImageSizeCalculator>(), c.Resolve<IEventAggregator>()));
            return container;
        }

        public static IDAMCommandMediatorContainer Commands()
        {
            lock (_sync)
            {
                try
                {
                    return CommandMediatorContainer.Instance.GetMediator<IDAMCommandMediatorContainer>();
                }
                catch (InvalidOperationException)
                {
                    var container = new DAMCommandMediatorContainer();
                    CommandMediatorContainer.Instance.Register(container);
                    return container;
                }
            }
        }
    }

    [CollectionDefinition(SharedDamState.Name)]
    public class SharedDamStateCollection
    {
    }
}
