/*
 * Asks the user, through a translated Yes/No warning box, to confirm deleting the folder at a
 * given path, and shows that path in the message.
 */
using System;
using System.Windows.Forms;
using Common.Localizer.Helpers;

namespace Sydalin.DAM.Core.Dialogs
{
    public class DeleteSubfolderDialog
    {
        private readonly MessageBoxButtons _buttons;
        private readonly MessageBoxIcon _icon;
        private readonly string _path;
        private readonly string _dialogCaption = TranslatorExtension.Translate("Confirm");
        private readonly string _areYouSureText = TranslatorExtension.Translate("Are you sure you want to delete the folder at path");
        private readonly string _cantUndo = TranslatorExtension.Translate("You can't undo this action.");

        public DeleteSubfolderDialog(string path)
        {
            // The path is stored unchecked; a null path appears as empty quotes, because string
            // concatenation treats null as empty.
            _path = path;
            _buttons = MessageBoxButtons.YesNo;
            _icon = MessageBoxIcon.Warning;
        }

        public bool ConfirmDeleteFolder()
        {
            // The two newlines leave a blank line between the quoted path question and the
            // can't-undo note.
            var dialogResult = MessageBox.Show(_areYouSureText + " '" + _path + "'?" + Environment.NewLine + Environment.NewLine + _cantUndo, _dialogCaption, _buttons, _icon);
            return dialogResult == DialogResult.Yes;
        }
    }
}
