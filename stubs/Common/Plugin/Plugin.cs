// Stand-in for Common.Plugin (outside host program): plain stand-in, the host is never in plug-in mode and sends no plug-in tasks.
using System;
using System.Collections.Generic;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces.Plugin;

namespace Common.Plugin
{
    public enum PluginModeEnum
    {
        None
    }

    /// <summary>
    /// A connection of the host to a Photoshop plug-in.
    /// </summary>
    public class PluginConnection
    {
        public string Id { get; set; }
    }

    public class PluginManager : IPluginManager
    {
        public static PluginManager Instance { get; } = new PluginManager();

        public PluginModeEnum Mode => PluginModeEnum.None;

        public bool IsPluginMode => false;

        public bool IsSmartObjectMode => false;

        public bool DisplayDialog => false;

        public bool IsExportToExtraPsPluginScheduled { get; set; }

        public string LastSelectedExtraPsPluginPath { get; set; }

        public string LastSelectedExtraPsPluginTitle { get; set; }

        public PluginConnection CurrentConnection { get; private set; }

        public string DefaultTemplate { get; }

        public string SelectedTemplate { get; }

        /// <summary>
        /// The host was not started by a plug-in, so the arguments change nothing.
        /// </summary>
        public void Initialize(IReadOnlyCollection<string> arguments)
        {
        }

        public void ClearMetadata()
        {
        }

        public void ReinitializeSettings(PluginConnection connection)
        {
            CurrentConnection = connection;
        }

        /// <summary>
        /// Item1 tells whether a connection is open; there never is one.
        /// </summary>
        public Tuple<bool?, PluginConnection> GetDataOfCurrentConnection()
        {
            return Tuple.Create<bool?, PluginConnection>(CurrentConnection != null, CurrentConnection);
        }

        /// <summary>
        /// Null: with no plug-in connected the task is not accepted.
        /// </summary>
        public string SendClosePluginTask(ClosePluginTaskProvider taskProvider)
        {
            return null;
        }
    }

    public class PluginHelper : IPluginHelper
    {
        public static PluginHelper Instance { get; } = new PluginHelper();

        public bool IsPluginMode => PluginManager.Instance.IsPluginMode;

        public bool IsPhotoshopPlugin()
        {
            return IsPluginMode;
        }
    }

    public static class Plugin
    {
        public static void SelectPlugin()
        {
        }

        public static void DeselectPlugin()
        {
        }
    }

    /// <summary>
    /// The task that tells the plug-in to take the exported file and close.
    /// </summary>
    public class ClosePluginTaskProvider
    {
        public ClosePluginTaskProvider(PluginInteractionTypeEnum interactionType)
        {
        }

        public string Source { get; set; }

        public string Original { get; set; }

        public string Format { get; set; }
    }

    /// <summary>
    /// Base of the parameters sent to a plug-in through the host's pipe.
    /// </summary>
    public abstract class PluginParameterPipe
    {
    }
}
