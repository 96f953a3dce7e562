/*
 * Settings variant whose selected document, node, right-panel view and view mode are fixed, and
 * whose setters discard values. Because the document guid is always empty,
 * BaseRightPanelNavigationModel.SetSettingsView treats no image as selected and picks ImportPanel
 * despite the fixed PhotoPanel.
 */
using Sydalin.DAM.Core.Interfaces;
using Common.Infrastructure.Enums;

namespace Sydalin.DAM.Core.Settings
{
    public class PluginDAMSettings : DAMSettings
    {
        public PluginDAMSettings(IDAMStateSettings stateSettings) : base(stateSettings)
        {
        }

        public override string SelectedDocumentGuid
        {
            get => string.Empty;
            set
            {
            }
        }

        public override string SelectedNodeId
        {
            get => string.Empty;
            set
            {
            }
        }

        public override NavigationToViewRightPanelEnum SelectedRightPanelView
        {
            get => NavigationToViewRightPanelEnum.PhotoPanel;
            set
            {
            }
        }

        public override ViewModesEnum SelectedViewMode
        {
            get => ViewModesEnum.Gallery;
            set
            {
            }
        }
    }
}
