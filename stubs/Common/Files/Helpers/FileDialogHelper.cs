// Stand-in for Common.Files.Helpers.FileDialogHelper (outside framework): working replacement, Windows Forms open dialogs.
using System.Linq;
using System.Windows.Forms;

namespace Common.Files.Helpers
{
    public static class FileDialogHelper
    {
        public static OpenFileDialog CreateLoadDialog(string filter)
        {
            return new OpenFileDialog
            {
                Filter = filter,
                CheckFileExists = true,
                Multiselect = false
            };
        }

        /// <summary>
        /// A dialog for the supported images plus the given extensions (with their leading dots).
        /// </summary>
        public static OpenFileDialog CreateOpenFileDialogWithAdditionalExtensions(string[] extensions)
        {
            var allExtensions = ImageFileTypes.SupportedExtensions.Concat(extensions).ToArray();
            var patterns = string.Join(";", allExtensions.Select(x => "*" + x));
            return CreateLoadDialog($"Supported files|{patterns}|All files|*.*");
        }
    }
}
