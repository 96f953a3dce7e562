/*
 * Copies data from the folder named by _oldApp under the user's ApplicationData into the current
 * settings folder. MigrateResources copies the Data tree, renaming Presets to Looks in target
 * paths and leaving existing files untouched. It then calls MigrateWorkspace, which carries the
 * default workspace id from the XML settings there into the current settings.
 */
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Logics.Loggers;
using Common.Settings;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using Unity;

namespace Sydalin.DAM.Core.Helpers
{
    public static class MigrationHelper
    {
        public static void MigrateResources()
        {
            var oldDataFolder = Path.Combine(_userDataSourceDir, _dataFolder);
            if (!Directory.Exists(oldDataFolder))
                return;

            var appSettingsFolder = IOContainer.Instance.Resolve<IPathsProvider>().GetAppSettingsFolder();
            var newDataFolder = Path.Combine(appSettingsFolder, _dataFolder);
            Directory.CreateDirectory(newDataFolder);

            // The root is listed first so that its own files are copied too; GetDirectories with
            // AllDirectories adds every nested folder.
            foreach (var sourcePath in new[] { oldDataFolder }.Concat(Directory.GetDirectories(oldDataFolder, _dirSearchPattern, SearchOption.AllDirectories)))
            {
                var targetPath = sourcePath.Replace(oldDataFolder, newDataFolder);
                // Every occurrence of Presets in the target path becomes Looks, so Data\Presets\X
                // lands in Data\Looks\X.
                if (targetPath.Contains("Presets"))
                    targetPath = targetPath.Replace("Presets", "Looks");

                Directory.CreateDirectory(targetPath);
                foreach (var file in Directory.GetFiles(sourcePath))
                {
                    var targetFile = file.Replace(sourcePath, targetPath);
                    // Existing target files are kept, so repeating the migration never overwrites
                    // files already in the new folder.
                    if (!File.Exists(targetFile))
                        File.Copy(file, targetFile);
                }
            }

            MigrateWorkspace();
        }

        private static void MigrateWorkspace()
        {
            var fullNameWorkspaceFilePath = Path.Combine(_userDataSourceDir, _userSettingsFilename);
            if (!File.Exists(fullNameWorkspaceFilePath))
                return;

            try
            {
                using (var myFileStream = new StreamReader(fullNameWorkspaceFilePath))
                {
                    var mySerializer = new XmlSerializer(typeof(LoaderSettings));
                    var myDeserializedClass = mySerializer.Deserialize(myFileStream);
                    // An empty id, or the value "empty", is skipped, and the current setting is
                    // left as it is.
                    if (myDeserializedClass is LoaderSettings oldSettings
                        && !string.IsNullOrEmpty(oldSettings.DefaultWorkspaceId)
                        && oldSettings.DefaultWorkspaceId != "empty")
                    {
                        // The setting is assigned on the UI dispatcher thread; a failure to read
                        // or parse the file is only logged.
                        _ = Application.Current.Dispatcher.Invoke(() =>
                            CommonSettings.Instance.DefaultWorkspaceId = oldSettings.DefaultWorkspaceId);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Warning(ex);
            }
        }

        /// <summary>
        /// Reads the const _oldApp, so static initialisation order does not matter here.
        /// </summary>
        private static readonly string _userDataSourceDir =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), _oldApp);

        private const string _oldApp = "Sydalin 2018";
        private const string _dataFolder = "Data";
        private const string _dirSearchPattern = "*";
        private const string _userSettingsFilename = "CommonSettings.xml";
    }
}
