// Stand-in for Common.Infrastructure.Logics (outside framework): working replacement, the application-wide navigation, event aggregator access and helpers.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics.Loggers;
using Prism.Events;

namespace Common.Infrastructure.Logics
{
    /// <summary>
    /// Holds the application-wide event aggregator.
    /// </summary>
    public class EventContainer
    {
        public static EventContainer EventInstance { get; } = new EventContainer();

        public IEventAggregator EventAggregator { get; } = Prism.Events.EventAggregator.Instance;
    }

    /// <summary>
    /// Keeps the module the application shows and announces every change with
    /// <see cref="NavigationToModuleEvent"/>.
    /// </summary>
    public class NavigationManager : INavigationManager
    {
        private readonly object _sync = new object();
        private NavigationToViewEnum _currentModule = NavigationToViewEnum.Gallery;

        public static NavigationManager Instance { get; } = new NavigationManager();

        public NavigationToViewEnum GetCurrentModule()
        {
            lock (_sync)
            {
                return _currentModule;
            }
        }

        public bool IsCurrentModule(NavigationToViewEnum module)
        {
            return GetCurrentModule() == module;
        }

        /// <summary>
        /// True in the editor's tool modules (brushes, crop, stamp, erase, gradients, move, transform).
        /// </summary>
        public bool IsInToolsMode()
        {
            switch (GetCurrentModule())
            {
                case NavigationToViewEnum.Crop:
                case NavigationToViewEnum.Brush:
                case NavigationToViewEnum.BrushDodgeAndBurn:
                case NavigationToViewEnum.BrushErase:
                case NavigationToViewEnum.Erase:
                case NavigationToViewEnum.CloneAndStamp:
                case NavigationToViewEnum.CloneNStamp:
                case NavigationToViewEnum.Gradient:
                case NavigationToViewEnum.Radial:
                case NavigationToViewEnum.Move:
                case NavigationToViewEnum.Transform:
                    return true;
                default:
                    return false;
            }
        }

        public bool IsNotCropMode()
        {
            return GetCurrentModule() != NavigationToViewEnum.Crop;
        }

        /// <summary>
        /// True while the account screens (login, e-mail activation, password restore) are shown.
        /// </summary>
        public bool IsOnboardingMode()
        {
            var module = GetCurrentModule();
            return module == NavigationToViewEnum.Login
                || module == NavigationToViewEnum.EmailActivation
                || module == NavigationToViewEnum.PasswordRestore;
        }

        public void NavigateToModule(NavigationToViewEnum module)
        {
            lock (_sync)
            {
                _currentModule = module;
            }

            EventContainer.EventInstance.EventAggregator.GetEvent<NavigationToModuleEvent>().Publish(module);
        }

        public Task NavigateToModuleAsync(NavigationToViewEnum module)
        {
            NavigateToModule(module);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Leaves a brush module for the develop module; does nothing in any other module.
        /// </summary>
        public Task ExitBrushModeAsync()
        {
            var module = GetCurrentModule();
            if (module == NavigationToViewEnum.Brush
                || module == NavigationToViewEnum.BrushDodgeAndBurn
                || module == NavigationToViewEnum.BrushErase)
            {
                NavigateToModule(NavigationToViewEnum.Develop);
            }

            return Task.CompletedTask;
        }
    }

    public static class ApplicationHelper
    {
        /// <summary>
        /// False: the host runs the English build.
        /// </summary>
        public static bool IsChinese => false;

        /// <summary>
        /// Permissions come with an activated licence. There is none here, so nothing is granted.
        /// </summary>
        public static bool IsEnabled(PermissionEnum permission)
        {
            return false;
        }

        /// <summary>
        /// Logs which caller asked for the exit and ends the process with exit code 1.
        /// </summary>
        public static void ForceExit([CallerFilePath] string callerFilePath = "", [CallerMemberName] string callerName = "")
        {
            Log.Error($"Forced exit requested by {Path.GetFileNameWithoutExtension(callerFilePath)}.{callerName}");
            Environment.Exit(1);
        }
    }

    public static class FileHelper
    {
        /// <summary>
        /// The folder that holds the file or folder at the path.
        /// </summary>
        public static string GetParentFolder(string path)
        {
            return Path.GetDirectoryName(path);
        }
    }
}
