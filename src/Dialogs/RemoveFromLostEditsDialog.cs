/*
 * Asks the user, through a translated Yes/No warning box, to confirm deleting lost edits. The
 * wording depends on whether all edits or only the selected ones are being deleted.
 */
using System;
using System.Windows.Forms;
using Common.Localizer.Helpers;

namespace Sydalin.DAM.Core.Dialogs
{
    public class RemoveFromLostEditsDialog
    {
        private readonly MessageBoxButtons _buttons;
        private readonly MessageBoxIcon _icon;

        private readonly string _baseText = TranslatorExtension.Translate("These edits will be deleted immediately. You can't undo this action.");
        private readonly string _allEditsText = TranslatorExtension.Translate("Are you sure you want to delete all edits?");
        private readonly string _selectedEditsText = TranslatorExtension.Translate("Are you sure you want to delete selected edits?");
        private readonly string _caption = TranslatorExtension.Translate("Confirm");

        public RemoveFromLostEditsDialog()
        {
            _buttons = MessageBoxButtons.YesNo;
            _icon = MessageBoxIcon.Warning;
        }

        public bool Confirm(bool isRemoveAllEdits)
        {
            // The first line depends on isRemoveAllEdits (all versus selected); the second line is
            // always the can't-undo warning.
            var dialogResult = MessageBox.Show(string.Format("{0}{1}{2}", isRemoveAllEdits ? _allEditsText : _selectedEditsText, Environment.NewLine, _baseText), _caption, _buttons, _icon);
            // Only Yes confirms; every other dialog result returns false.
            return dialogResult == DialogResult.Yes;
        }
    }
}
