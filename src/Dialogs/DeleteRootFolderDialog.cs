/*
 * Asks the user, through a translated Yes/No warning box, to confirm removing a root folder from
 * the catalog, and reports whether the answer was Yes.
 */
using System;
using System.Windows.Forms;
using Common.Localizer.Helpers;

namespace Sydalin.DAM.Core.Dialogs
{
    public class DeleteRootFolderDialog
    {
        private readonly MessageBoxButtons _buttons;
        private readonly MessageBoxIcon _icon;
        private readonly string _dialogCaption = TranslatorExtension.Translate("Confirm");
        private readonly string _areYouSureText = TranslatorExtension.Translate("Are you sure you want to remove this folder?");
        private readonly string _thisFolderText = TranslatorExtension.Translate("This folder will be removed from your Sydalin Catalog and all edits will be discarded. The source folder and original files will remain on your disk.");

        public DeleteRootFolderDialog()
        {
            _buttons = MessageBoxButtons.YesNo;
            _icon = MessageBoxIcon.Warning;
        }

        public bool ConfirmDeleteFolder()
        {
            // Produces two lines: the question first, then the explanation of what is kept and
            // what is discarded.
            var dialogResult = MessageBox.Show(string.Format("{0}{1}{2}", _areYouSureText, Environment.NewLine, _thisFolderText), _dialogCaption, _buttons, _icon);
            // Only Yes returns true; any other result counts as a refusal.
            return dialogResult == DialogResult.Yes;
        }
    }
}
