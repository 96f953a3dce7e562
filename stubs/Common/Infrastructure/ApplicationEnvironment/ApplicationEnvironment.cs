// Stand-in for Common.Infrastructure.ApplicationEnvironment (outside framework): working replacement, the application's container, paths contract and UI dispatcher.
global using ApplicationEnvironment = Common.Infrastructure.ApplicationEnvironment;
using System;
using System.Threading.Tasks;
using Unity;

namespace Common.Infrastructure.ApplicationEnvironment
{
    // The global alias above lets `ApplicationEnvironment.IOContainer` (CollectionNodeModel and
    // SmartFilterNodeModel, which import only Common.Infrastructure) name this namespace.

    /// <summary>
    /// The application-wide Unity container: the host registers into it, the library resolves from it.
    /// </summary>
    public static class IOContainer
    {
        public static IUnityContainer Instance { get; } = new UnityContainer();
    }

    /// <summary>
    /// The application's folders and file extensions.
    /// </summary>
    public interface IPathsProvider
    {
        string HistoryStepExtension { get; }

        string GetAppSettingsFolder();

        string GetApplicationDataFolderName();

        string GetCacheFolderPath();

        string GetAppResourcePath();
    }

    /// <summary>
    /// Runs work on the host's UI thread.
    /// </summary>
    public interface IDispatcher
    {
        void Invoke(Action action);

        T Invoke<T>(Func<T> function);

        Task InvokeAsync(Action action);

        Task InvokeAsync(Func<Task> function);
    }

    /// <summary>
    /// A host without a UI thread: the work runs at once on the calling thread.
    /// </summary>
    public class CallingThreadDispatcher : IDispatcher
    {
        public void Invoke(Action action)
        {
            action();
        }

        public T Invoke<T>(Func<T> function)
        {
            return function();
        }

        public Task InvokeAsync(Action action)
        {
            action();
            return Task.CompletedTask;
        }

        public Task InvokeAsync(Func<Task> function)
        {
            return function();
        }
    }
}
