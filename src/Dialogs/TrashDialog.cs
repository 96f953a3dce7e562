/*
 * Asks the user, through a translated Yes/No warning box, to confirm permanently removing the
 * selected images, and reports whether the answer was Yes.
 */
using System.Windows.Forms;
using Common.Localizer.Helpers;

namespace Sydalin.DAM.Core.Dialogs
{
    public class TrashDialog
    {
        private readonly MessageBoxButtons _buttons;
        private readonly MessageBoxIcon _icon;

        private readonly string _removeImagesQuestion = TranslatorExtension.Translate("Are you sure you want to delete selected images?");
        private readonly string _dialogCaption = TranslatorExtension.Translate("Confirm");
        private readonly string _dialogWarning = TranslatorExtension.Translate("This action will permanently remove the images from your Library and move the images to your System Trash folder.");

        public TrashDialog()
        {
            _buttons = MessageBoxButtons.YesNo;
            _icon = MessageBoxIcon.Warning;
        }

        public bool ConfirmDeleteForever()
        {
            // Uses a literal "\r\n" as the line break instead of Environment.NewLine; the two are
            // the same on Windows.
            var dialogResult = MessageBox.Show(string.Format("{0}{1}{2}", _removeImagesQuestion, "\r\n", _dialogWarning), _dialogCaption, _buttons, _icon);
            return dialogResult == DialogResult.Yes;
        }
    }
}
