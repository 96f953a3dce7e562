// Stand-in for Common.Infrastructure.Interfaces (outside framework): working replacement, event mediators and the host's application services.
using System;
using System.Collections.Generic;
using Common.Settings;

namespace Common.Infrastructure.Interfaces
{
    /// <summary>
    /// Hands out one instance per events-group type.
    /// </summary>
    public interface IEventMediatorContainer
    {
        TGroup GetEvents<TGroup>();
    }

    public interface IEventMediatorEvent<T>
    {
        void Push(T value);

        IEventSubscription Subscribe(Action<T> handler);
    }

    /// <summary>
    /// Disposing ends the subscription.
    /// </summary>
    public interface IEventSubscription : IDisposable
    {
    }

    /// <summary>
    /// Creates each events group (with its parameterless constructor) on first request and returns
    /// the same instance afterwards.
    /// </summary>
    public class EventMediatorContainer : IEventMediatorContainer
    {
        private readonly Dictionary<Type, object> _groups = new Dictionary<Type, object>();

        public TGroup GetEvents<TGroup>()
        {
            lock (_groups)
            {
                if (!_groups.TryGetValue(typeof(TGroup), out var group))
                {
                    group = Activator.CreateInstance(typeof(TGroup));
                    _groups.Add(typeof(TGroup), group);
                }

                return (TGroup)group;
            }
        }
    }

    /// <summary>
    /// Information about the host application.
    /// </summary>
    public interface IApplicationInfo
    {
    }

    public class ApplicationInfo : IApplicationInfo
    {
    }

    public interface ICommonSettings
    {
        VisibilitySettings VisibilitySettings { get; }

        void SetLeftPanelVisibility(bool value);

        void SetRightPanelVisibility(bool value);

        void SetPresetsPanelVisibility(bool value);

        void SetImageAttributesPanelVisibility(bool value);
    }

    public interface IRuntimeInfoProvider
    {
        Version GetCurrentVersion();
    }

    /// <summary>
    /// The host's version, given at construction.
    /// </summary>
    public class RuntimeInfoProvider : IRuntimeInfoProvider
    {
        private readonly Version _currentVersion;

        public RuntimeInfoProvider(Version currentVersion)
        {
            _currentVersion = currentVersion;
        }

        public Version GetCurrentVersion()
        {
            return _currentVersion;
        }
    }
}
