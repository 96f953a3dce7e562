using System;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Mediators;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Logics.Models;
using Sydalin.DAM.Core.Mediators;
using Sydalin.DAM.Core.Settings;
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
