// Stand-in for Common.Settings (outside framework): working replacement, the common settings kept in memory and read back.
using System;
using System.Collections.Generic;
using Common.Infrastructure.DataModels.Export.Models;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Interfaces;

namespace Common.Settings
{
    public class VisibilitySettings
    {
        public bool RightPanelVisibility { get; set; } = true;

        public bool LeftPanelVisibility { get; set; } = true;

        public bool PresetsPanelVisibility { get; set; } = true;

        public bool ImageAttributesPanelVisibility { get; set; } = true;
    }

    public class CommonSettings : ICommonSettings
    {
        public static CommonSettings Instance { get; } = new CommonSettings();

        public VisibilitySettings VisibilitySettings { get; } = new VisibilitySettings();

        public ExportParameters ExportParameters { get; set; }

        public bool OnContinueTrialShowed { get; set; }

        public string DefaultWorkspaceId { get; set; }

        public void SetLeftPanelVisibility(bool value)
        {
            VisibilitySettings.LeftPanelVisibility = value;
        }

        public void SetRightPanelVisibility(bool value)
        {
            VisibilitySettings.RightPanelVisibility = value;
        }

        public void SetPresetsPanelVisibility(bool value)
        {
            VisibilitySettings.PresetsPanelVisibility = value;
        }

        public void SetImageAttributesPanelVisibility(bool value)
        {
            VisibilitySettings.ImageAttributesPanelVisibility = value;
        }
    }

    public interface IPanelsVisibilitySettings
    {
        ICollection<NavigationToViewEnum> ModesToHidePanels { get; }
    }

    /// <summary>
    /// The host fills ModesToHidePanels with the modules that show no side panels.
    /// </summary>
    public class PanelsVisibilitySettings : IPanelsVisibilitySettings
    {
        public ICollection<NavigationToViewEnum> ModesToHidePanels { get; } = new List<NavigationToViewEnum>();
    }

    /// <summary>
    /// The settings file of the previous application generation, read with XmlSerializer.
    /// </summary>
    [Serializable]
    public class LoaderSettings
    {
        public string DefaultWorkspaceId { get; set; }
    }
}
