/*
 * Shows a translated OK-only warning box explaining why a folder cannot be located. The choice of
 * message depends on the message type passed in.
 */
using System.Windows.Forms;
using Common.Localizer.Helpers;
using Sydalin.DAM.Core.Enums;

namespace Sydalin.DAM.Core.Dialogs
{
    public class CantLocateFolderDialog
    {
        private readonly MessageBoxButtons _buttons;
        private readonly MessageBoxIcon _icon;
        /// <summary>
        /// Field initializers run before the constructor body, so each instance translates its
        /// strings once, when it is created.
        /// </summary>
        private readonly string _dialogCaption = TranslatorExtension.Translate("Cannot locate folder");

        private readonly string _youHaveFolderText = TranslatorExtension.Translate("You already have folder or subfolder with specified path.");
        private readonly string _youHaveOpenedImagesText = TranslatorExtension.Translate("You already have Single Image Edits with specified path.");

        public CantLocateFolderDialog()
        {
            _buttons = MessageBoxButtons.OK;
            _icon = MessageBoxIcon.Warning;
        }

        /// <summary>
        /// Any value other than OpenedImagesExist, including future enum members, falls back to the
        /// folder-exists text.
        /// </summary>
        public void Show(LocateFolderMessageEnum locateFolderMessageType) => 
            MessageBox.Show(locateFolderMessageType == LocateFolderMessageEnum.OpenedImagesExist ? _youHaveOpenedImagesText : _youHaveFolderText, _dialogCaption, _buttons, _icon);
    }
}
