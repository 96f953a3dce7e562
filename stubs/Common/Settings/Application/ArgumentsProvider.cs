// Stand-in for Common.Settings.Application (outside framework): working replacement, the process command line.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.Settings.Application
{
    public interface IArgumentsProvider
    {
        IReadOnlyCollection<string> Args { get; }
    }

    public class ArgumentsProvider : IArgumentsProvider
    {
        /// <summary>
        /// The argument Windows adds when a toast notification starts the application.
        /// </summary>
        private const string ToastActivatedArgument = "-ToastActivated";

        public ArgumentsProvider()
        {
            Args = Environment.GetCommandLineArgs().Skip(1).ToList();
        }

        public IReadOnlyCollection<string> Args { get; }

        public bool IsLaunchFromSystemNotification()
        {
            return Args.Contains(ToastActivatedArgument, StringComparer.OrdinalIgnoreCase);
        }
    }
}
