/*
 * Asks the user, through a translated Yes/No warning box, to confirm that the chosen folder is
 * correct, and reports whether the answer was Yes.
 */
using System;
using System.Windows.Forms;
using Common.Localizer.Helpers;

namespace Sydalin.DAM.Core.Dialogs
{
    public class LocateFolderDialog
    {
        private readonly MessageBoxButtons _buttons;
        private readonly MessageBoxIcon _icon;
        private readonly string _dialogCaption = TranslatorExtension.Translate("Confirm");

        private readonly string _areYouSureText = TranslatorExtension.Translate("Are you sure you chose the correct folder?");
        private readonly string _youCanLoseDataText = TranslatorExtension.Translate("You can lose your data if the chosen folder is incorrect.");
        private readonly string _youCannotDiscardText = TranslatorExtension.Translate("You cannot discard this action.");

        public LocateFolderDialog()
        {
            _buttons = MessageBoxButtons.YesNo;
            _icon = MessageBoxIcon.Warning;
        }

        public bool ConfirmLocateFolder()
        {
            // {1} is reused for both line breaks, which gives three lines: the question, the
            // data-loss warning and the cannot-discard note.
            var dialogResult = MessageBox.Show(string.Format("{0}{1}{2}{1}{3}", _areYouSureText, Environment.NewLine, _youCanLoseDataText, _youCannotDiscardText), _dialogCaption, _buttons, _icon);
            // Only Yes returns true; No, or closing the box, returns false.
            return dialogResult == DialogResult.Yes;
        }
    }
}
