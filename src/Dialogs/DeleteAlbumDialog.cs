/*
 * Asks the user, through a translated Yes/No warning box, to confirm deleting an album, and
 * reports whether the answer was Yes.
 */
using System;
using System.Windows.Forms;
using Common.Localizer.Helpers;

namespace Sydalin.DAM.Core.Dialogs
{
    public class DeleteAlbumDialog
    {
        private readonly MessageBoxButtons _buttons;
        private readonly MessageBoxIcon _icon;
        private readonly string _dialogCaption = TranslatorExtension.Translate("Confirm");

        private readonly string _areYouSureText = TranslatorExtension.Translate("Are you sure you want to delete this album?");
        private readonly string _thisAlbumText = TranslatorExtension.Translate("This album will be permanently deleted from your Albums collection.");
        private readonly string _thePhotosText = TranslatorExtension.Translate("The photos and their edits will remain in your Library.");

        public DeleteAlbumDialog()
        {
            _buttons = MessageBoxButtons.YesNo;
            _icon = MessageBoxIcon.Warning;
        }

        public bool ConfirmDeleteAlbum()
        {
            // The format arguments are out of order: {3} is the newline, so the question sits
            // alone on the first line and the other two sentences follow it, joined by a space.
            var dialogResult = MessageBox.Show(string.Format("{0}{3}{1} {2}", _areYouSureText, _thisAlbumText, _thePhotosText, Environment.NewLine), _dialogCaption, _buttons, _icon);
            // Only Yes confirms; No, or closing the box, returns false.
            return dialogResult == DialogResult.Yes;
        }
    }
}
