/*
 * Resolves IDAMSettings from the container once, on first access. The default Lazy mode runs the
 * factory on only one thread. Every later read returns that same instance.
 */
using System;
using Common.Infrastructure.ApplicationEnvironment;
using Sydalin.DAM.Core.Interfaces;
using Unity;

namespace Sydalin.DAM.Core.Settings
{
    public static class SettingsProvider
    {
        private static readonly Lazy<IDAMSettings> _instance = new Lazy<IDAMSettings>(() => IOContainer.Instance.Resolve<IDAMSettings>());

        public static IDAMSettings DAMSettings => _instance.Value;
    }
}
