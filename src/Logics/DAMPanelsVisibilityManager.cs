/*
 * Keeps the show/hide state of the presets, right, left and image attributes panels, plus the
 * filters panel and search dialog, and turns it into published events. State arrives two ways:
 * commands of the shared PanelsVisibilityCommands mediator call the toggle methods here, and Prism
 * event subscriptions feed back the current module, the right panel mode and the filters and
 * search dialog state. Each SetVisible method stores the requested flag, can write it to common
 * settings, and publishes a visibility that may be masked by trash, lost edits, gallery or plugin
 * mode. The can-execute functions bound in Init gate the commands by module, permissions and
 * selected models, and OnNavigateToModule restores saved panels or hides them all.
 */
using System;
using System.Linq;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Events.PanelsVisibility;
using Common.Infrastructure.Extensions;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Managers;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Common.Infrastructure.Mediators.Abstract;
using Common.Plugin;
using Common.Settings;
using Sydalin.DAM.Core.Interfaces;
using Sydalin.DAM.Core.Interfaces.Managers;
using Sydalin.DAM.Core.Settings;
using Sydalin.DAM.Core.Storages;
using Prism.Events;

namespace Sydalin.DAM.Core.Logics
{
    /// <summary>
    /// The constructor's Init already reads the current node and module while publishing the saved
    /// visibility, so the node manager and navigation manager must be usable when this is built.
    /// </summary>
    public class DAMPanelsVisibilityManager : IDAMPanelsVisibilityManager
    {
        #region Properties

        /// <summary>
        /// True when the node navigator's current node is the trash; masks the presets and image
        /// attributes panels.
        /// </summary>
        private bool IsTrash => this._nodeManager.NodeNavigator.IsCurrentNodeTrash;

        /// <summary>
        /// True when the current node is lost edits; masks the same panels and also disables the
        /// filters and edit panel commands.
        /// </summary>
        private bool IsLostEdits => this._nodeManager.NodeNavigator.IsCurrentNodeLostEdits;
        /// <summary>
        /// Mirrors the state received through SearchDialogVisibilityChanged; the search toggle only
        /// publishes and never sets it directly.
        /// </summary>
        public bool IsSearchVisible => this._isSearchDialogVisible;

        #endregion

        #region Fields

        private readonly INodeManager _nodeManager;
        private readonly DAMStorage _storage;
        private readonly IEventAggregator _eventAggregator;
        private readonly INavigationManager _navigationManager;
        /// <summary>
        /// Assigned in Init from the shared command mediator container; its commands call back into
        /// the toggle methods of this class.
        /// </summary>
        private PanelsVisibiltyCommandManager _panelsVisibilityCommands;
        /// <summary>
        /// Updated only by NavigationToModuleEvent; until the first such event it holds the enum's
        /// default value, which the can-execute checks use as is.
        /// </summary>
        private NavigationToViewEnum _currentModule;
        private readonly IPanelsVisibilitySettings _panelsVisibilitySettings;
        /// <summary>
        /// This and the next three flags hold the requested visibility before masking;
        /// PanelsVisibilityChange and the all-panels event read these, not the published values.
        /// </summary>
        private bool _visiblePresetsPanel;
        private bool _visibleRightPanel;
        private bool _visibleLeftPanel;
        private bool _visibleImageAttributesPanel;
        /// <summary>
        /// Gates the all-panels toggle; computed from the RightPanel and VisibleLeftPanel
        /// permissions and cleared whenever the panels are hidden.
        /// </summary>
        private bool _isTabKeyEnable;
        /// <summary>
        /// Kept in step with FiltersPanelVisibilityChanged so the filters toggle can publish the
        /// opposite value.
        /// </summary>
        private bool _isFilterPanelVisible;
        private bool _isSearchDialogVisible;
        /// <summary>
        /// Last right panel view announced through NavigationToModuleRightPanelEvent;
        /// GetIsVisibleRightPanelVisible compares requests against it.
        /// </summary>
        private NavigationToViewRightPanelEnum _rightPanelMode;
        private readonly ICommonSettings _commonSettings;

        #endregion

        #region Constructors

        /// <summary>
        /// Only the node manager and storage are checked for null; all fields must be assigned
        /// before Init, because loading the saved state reads the navigators and settings.
        /// </summary>
        public DAMPanelsVisibilityManager(INodeManager containerNodeManager, DAMStorage storage, ICommonSettings commonSettings, IPanelsVisibilitySettings panelsVisibilitySettings, INavigationManager navigationManager, IEventAggregator eventAggregator)
        {
            this._commonSettings = commonSettings;
            this._panelsVisibilitySettings = panelsVisibilitySettings;
            this._nodeManager = containerNodeManager.OrThrowIfNull(nameof(containerNodeManager));
            this._storage = storage.OrThrowIfNull(nameof(storage));
            this._eventAggregator = eventAggregator;
            this._navigationManager = navigationManager;
            this.Init();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads saved visibility before subscribing, so the events published during loading are
        /// not received back by this instance's handlers; then binds the action and can-execute
        /// function of each panel command.
        /// </summary>
        private void Init()
        {
            this.LoadFromSettingsPanelsVisibility();

            // Handlers run on the UI thread through Prism; several receive events this class
            // publishes itself, which is how the filters, right panel, search and right panel mode
            // fields get updated.
            this._eventAggregator.GetEvent<FiltersPanelVisibilityChanged>().Subscribe(this.OnFiltersPanelVisibilityChanged, ThreadOption.UIThread);
            this._eventAggregator.GetEvent<NavigationToModuleRightPanelEvent>().Subscribe(this.OnRightPanelModuleChanged, ThreadOption.UIThread);
            this._eventAggregator.GetEvent<RightPanelVisibilityChanged>().Subscribe(this.OnRightPanelVisibleChanged, ThreadOption.UIThread);
            this._eventAggregator.GetEvent<DAMEvents.SearchDialogVisibilityChanged>().Subscribe(this.OnSearchDialogVisibilityChanged, ThreadOption.UIThread);
            this._eventAggregator.GetEvent<ResetNavigationEvent>().Subscribe(this.OnResetNavigation, ThreadOption.UIThread);
            this._eventAggregator.GetEvent<NavigationToModuleEvent>().Subscribe(this.OnNavigationToModuleChanged, ThreadOption.UIThread);

            // Fetched only after loading, so the SetVisible calls made by
            // LoadFromSettingsPanelsVisibility must not use this field.
            this._panelsVisibilityCommands = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>().PanelsVisibilityCommands;

            this._panelsVisibilityCommands.PanelsVisibilityChange.ActionExecute = this.PanelsVisibilityChange;
            this._panelsVisibilityCommands.RightPanelVisibilityChange.ActionExecute = this.RightPanelVisibilityChange;
            this._panelsVisibilityCommands.LeftPanelVisibilityChange.ActionExecute = this.LeftPanelVisibilityChange;
            this._panelsVisibilityCommands.ImageAttributesPanelVisibilityChange.ActionExecute = this.ImageAttributesPanelVisibilityChange;
            this._panelsVisibilityCommands.PresetsPanelVisibilityChange.ActionExecute = this.PresetsPanelVisibilityChange;
            this._panelsVisibilityCommands.InfoPanelVisibilityChange.ActionExecute = this.InfoPanelVisibilityChange;
            this._panelsVisibilityCommands.EditPanelVisibilityChange.ActionExecute = this.EditPanelVisibilityChange;
            this._panelsVisibilityCommands.LibraryPanelVisibilityChange.ActionExecute = this.LibraryPanelVisibilityChange;
            this._panelsVisibilityCommands.FiltersPanelVisibilityChange.ActionExecute = this.FiltersPanelVisibilityChange;
            this._panelsVisibilityCommands.SearchDialogVisibilityChange.ActionExecute = this.SearchDialogVisibilityChange;

            this._panelsVisibilityCommands.InfoPanelVisibilityChange.FunctionCanExecute = this.GetInfoPanelVisibilityChangeCanExecute;
            this._panelsVisibilityCommands.EditPanelVisibilityChange.FunctionCanExecute = this.GetEditPanelVisibilityChangeCanExecute;
            this._panelsVisibilityCommands.LibraryPanelVisibilityChange.FunctionCanExecute = this.GetPanelVisibilityChangeCanExecute;
            this._panelsVisibilityCommands.FiltersPanelVisibilityChange.FunctionCanExecute = this.GetFiltersPanelVisibilityChangeCanExecute;
            // The all-panels toggle also needs the tab key flag, which HidePanels clears and
            // loading or OnNavigateToModule recompute.
            this._panelsVisibilityCommands.PanelsVisibilityChange.FunctionCanExecute = () => this._isTabKeyEnable && this.GetPanelVisibilityChangeCanExecute();
            this._panelsVisibilityCommands.RightPanelVisibilityChange.FunctionCanExecute = this.GetPanelVisibilityChangeCanExecute;
            this._panelsVisibilityCommands.LeftPanelVisibilityChange.FunctionCanExecute = this.GetPanelVisibilityChangeCanExecute;
            this._panelsVisibilityCommands.ImageAttributesPanelVisibilityChange.FunctionCanExecute = this.GetPanelVisibilityChangeCanExecute;
            this._panelsVisibilityCommands.PresetsPanelVisibilityChange.FunctionCanExecute = this.GetPanelVisibilityChangeCanExecute;
            this._panelsVisibilityCommands.SearchDialogVisibilityChange.FunctionCanExecute = this.GetSearchDialogVisibilityChangeCanExecute;
        }

        private void OnNavigationToModuleChanged(NavigationToViewEnum view)
        {
            this._currentModule = view;
        }

        /// <summary>
        /// Shared gate: panels may change unless the current module is listed in ModesToHidePanels.
        /// </summary>
        private bool GetPanelVisibilityChangeCanExecute()
        {
            return this.CanShowPanels(this._currentModule);
        }

        /// <summary>
        /// The dialog can open only from the gallery, only while it is closed, and not in plugin
        /// mode.
        /// </summary>
        private bool GetSearchDialogVisibilityChangeCanExecute()
        {
            return this._currentModule == NavigationToViewEnum.VIEW_GALLERY && !this._isSearchDialogVisible && !PluginHelper.Instance.IsPluginMode;
        }

        /// <summary>
        /// A null SelectedModel makes the comparison null == false, which is false, so a selected
        /// non-trashed model is required, together with the shared gate, a non-gallery module and a
        /// current node that is not lost edits.
        /// </summary>
        private bool GetFiltersPanelVisibilityChangeCanExecute()
        {
            return this._storage.SelectedModel?.IsTrashed == false && this.GetPanelVisibilityChangeCanExecute() && this._currentModule != NavigationToViewEnum.VIEW_GALLERY && !this.IsLostEdits;
        }

        /// <summary>
        /// Starts from the filters conditions; in the gallery it further requires a non-empty
        /// multiselection and a current node with visible images.
        /// </summary>
        private bool GetEditPanelVisibilityChangeCanExecute()
        {
            var enabled = this.GetFiltersPanelVisibilityChangeCanExecute();
            if (this._currentModule == NavigationToViewEnum.VIEW_GALLERY)
            {
                enabled = enabled && !this.IsLostEdits && !this._storage.MultiselectedModels.IsEmpty && this._storage.CurrentNode.HasVisibleImages();
            }

            return enabled;
        }

        /// <summary>
        /// Outside the gallery this is the shared gate; in the gallery the result is replaced, not
        /// combined, by the multiselection and visible-images check, so ModesToHidePanels is not
        /// consulted there.
        /// </summary>
        private bool GetInfoPanelVisibilityChangeCanExecute()
        {
            var enabled = this.GetPanelVisibilityChangeCanExecute();
            if (this._currentModule == NavigationToViewEnum.VIEW_GALLERY)
            {
                enabled = !this._storage.MultiselectedModels.IsEmpty && this._storage.CurrentNode.HasVisibleImages();
            }

            return enabled;
        }

        private void OnFiltersPanelVisibilityChanged(bool isVisible)
        {
            this._isFilterPanelVisible = isVisible;
        }

        private void OnRightPanelVisibleChanged(bool state)
        {
            this._visibleRightPanel = state;
        }

        private void OnSearchDialogVisibilityChanged(bool isVisible)
        {
            this._isSearchDialogVisible = isVisible;
        }

        /// <summary>
        /// Treats the three main panels as a group: hidden together only when all three are
        /// requested visible, otherwise all three are shown; e.g. presets on, right off, left on
        /// gives all three on. The image attributes panel is untouched and every change is saved to
        /// settings.
        /// </summary>
        private void PanelsVisibilityChange()
        {
            if (this._visiblePresetsPanel && this._visibleRightPanel && this._visibleLeftPanel)
            {
                this.SetVisiblePresetsPanel(false);
                this.SetVisibleRightPanel(false);
                this.SetVisibleLeftPanel(false);
            }
            else
            {
                this.SetVisiblePresetsPanel(true);
                this.SetVisibleRightPanel(true);
                this.SetVisibleLeftPanel(true);
            }
        }

        private void RightPanelVisibilityChange()
        {
            // Hiding is unconditional; showing also needs the RightPanel permission, otherwise
            // nothing changes.
            if (this._visibleRightPanel)
            {
                this.SetVisibleRightPanel(false);
            }
            else if (ApplicationHelper.IsEnabled(PermissionEnum.RightPanel))
            {
                this.SetVisibleRightPanel(true);
            }
        }

        private void LeftPanelVisibilityChange()
        {
            // Toggles the requested flag; gallery and plugin masking happen inside
            // SetVisibleLeftPanel.
            var visible = !this._visibleLeftPanel;
            this.SetVisibleLeftPanel(visible);
        }

        private void ImageAttributesPanelVisibilityChange()
        {
            var visible = !this._visibleImageAttributesPanel;
            this.SetVisibleImageAttributesPanel(visible);
        }

        private void PresetsPanelVisibilityChange()
        {
            // Hides only when visible and the VisibleLeftPanel permission is enabled; in every
            // other case the panel is set visible, which re-saves and re-publishes even if it was
            // already shown.
            if (this._visiblePresetsPanel && ApplicationHelper.IsEnabled(PermissionEnum.VisibleLeftPanel))
            {
                this.SetVisiblePresetsPanel(false);
            }
            else
            {
                this.SetVisiblePresetsPanel(true);
            }
        }
        private void FiltersPanelVisibilityChange()
        {
            // Publishes the opposite of the tracked state; the flag itself changes only when this
            // class's own subscription receives the event.
            this._eventAggregator.GetEvent<FiltersPanelVisibilityChanged>().Publish(!this._isFilterPanelVisible);
        }

        private void OnResetNavigation()
        {
            this.HidePanels();
        }

        /// <summary>
        /// Hides the four panels without touching saved settings, so a later OnNavigateToModule can
        /// restore them from those settings, and disables the all-panels toggle.
        /// </summary>
        private void HidePanels()
        {
            this.SetVisiblePresetsPanel(false, false);

            this.SetVisibleRightPanel(false, false);

            this.SetVisibleLeftPanel(false, false);

            this.SetVisibleImageAttributesPanel(false, false);

            this._isTabKeyEnable = false;
        }

        /// <summary>
        /// Navigating to the catalog closes an open search dialog. For views allowed by
        /// CanShowPanels, each panel whose saved setting is on is shown without re-saving, while
        /// panels whose setting is off keep their current state; the right panel also needs the
        /// RightPanel permission and reads CommonSettings.Instance rather than the injected
        /// settings.
        /// </summary>
        public void OnNavigateToModule(NavigationToViewEnum view)
        {
            this.CloseSearchDialog(view);
            if (this.CanShowPanels(view))
            {
                if (this._commonSettings.VisibilitySettings.PresetsPanelVisibility)
                {
                    this.SetVisiblePresetsPanel(true, false);
                }

                if (ApplicationHelper.IsEnabled(PermissionEnum.RightPanel) && CommonSettings.Instance.VisibilitySettings.RightPanelVisibility)
                {
                    this.SetVisibleRightPanel(true, false);
                }
                
                if (this._commonSettings.VisibilitySettings.LeftPanelVisibility)
                {
                    this.SetVisibleLeftPanel(true, false);
                }

                if (this._commonSettings.VisibilitySettings.ImageAttributesPanelVisibility)
                {
                    this.SetVisibleImageAttributesPanel(true, false);
                }

                // Recomputed here because HidePanels may have cleared it on an earlier navigation.
                this._isTabKeyEnable = ApplicationHelper.IsEnabled(PermissionEnum.RightPanel) && ApplicationHelper.IsEnabled(PermissionEnum.VisibleLeftPanel);
            }
            else
            {
                this.HidePanels();
            }
        }

        private void CloseSearchDialog(NavigationToViewEnum view)
        {
            if (view == NavigationToViewEnum.VIEW_CATALOG && this.IsSearchVisible)
            {
                this._eventAggregator.GetEvent<DAMEvents.SearchDialogVisibilityChanged>().Publish(false);
            }
        }

        /// <summary>
        /// Virtual so a derived manager can decide differently which views hide the panels.
        /// </summary>
        protected virtual bool CanShowPanels(NavigationToViewEnum view)
        {
            return !this._panelsVisibilitySettings.ModesToHidePanels.Contains(view);
        }

        private void OnRightPanelModuleChanged(NavigationToViewRightPanelEnum view)
        {
            // Persists the chosen right panel view in the DAM settings, then tracks it for the
            // info, library and edit toggles.
            SettingsProvider.DAMSettings.SelectedRightPanelView = view;
            this._rightPanelMode = view;
        }

        /// <summary>
        /// The right panel is published unmasked; the event also comes back to
        /// OnRightPanelVisibleChanged carrying the same value.
        /// </summary>
        private void SetVisibleRightPanel(bool visibilityValue, bool saveToSettings = true)
        {
            this._visibleRightPanel = visibilityValue;

            if (saveToSettings)
            {
                this._commonSettings.SetRightPanelVisibility(visibilityValue);
            }

            this._eventAggregator.GetEvent<RightPanelVisibilityChanged>().Publish(visibilityValue);

            this.RaiseAllPanelsVisibilityChangedEvent();
        }

        private void SetVisibleImageAttributesPanel(bool visibilityValue, bool saveToSettings = true)
        {
            this._visibleImageAttributesPanel = visibilityValue;
            // The stored flag keeps the request while the published value is masked; e.g.
            // requesting true in the trash publishes false but leaves the flag true for later.
            // This panel is not part of the all-panels event.
            var visible = visibilityValue && !this.IsTrash && !this.IsLostEdits && !this.IsInGalleryMode();

            if (saveToSettings)
            {
                this._commonSettings.SetImageAttributesPanelVisibility(visibilityValue);
            }

            this._eventAggregator.GetEvent<ImageAttributesPanelVisibilityChanged>().Publish(visible);
        }

        private void SetVisibleLeftPanel(bool visibilityValue, bool saveToSettings = true)
        {
            this._visibleLeftPanel = visibilityValue;

            if (saveToSettings)
            {
                this._commonSettings.SetLeftPanelVisibility(visibilityValue);
            }

            // The left panel is masked only by gallery and plugin mode, not by trash or lost
            // edits.
            var visible = visibilityValue && !this.IsInGalleryMode() && !PluginHelper.Instance.IsPluginMode;

            this._eventAggregator.GetEvent<LeftPanelVisibilityChanged>().Publish(visible);
            this.RaiseAllPanelsVisibilityChangedEvent();
        }

        private void SetVisiblePresetsPanel(bool visibilityValue, bool saveToSettings = true)
        {
            this._visiblePresetsPanel = visibilityValue;

            if (saveToSettings)
            {
                this._commonSettings.SetPresetsPanelVisibility(visibilityValue);
            }

            // Same mask as the image attributes panel: trash, lost edits and gallery all publish
            // false.
            var visible = visibilityValue && !this.IsTrash && !this.IsLostEdits && !this.IsInGalleryMode();

            this._eventAggregator.GetEvent<PresetsPanelVisibilityChanged>().Publish(visible);

            this.RaiseAllPanelsVisibilityChangedEvent();
        }

        private void RaiseAllPanelsVisibilityChangedEvent()
        {
            // Uses the requested flags, not the masked values, so this event can report true while
            // a mask keeps a panel hidden.
            var visualEffectsPanelVisibility = this._visiblePresetsPanel;
            var galleryBoardVisibility = this._visibleRightPanel;
            var libraryListVisibility = this._visibleLeftPanel;

            var isVisible = visualEffectsPanelVisibility && galleryBoardVisibility && libraryListVisibility;

            this._eventAggregator.GetEvent<PanelsVisibilityChanged>().Publish(isVisible);
        }

        /// <summary>
        /// Restores saved state without writing it back; in plugin mode the right panel is skipped
        /// and its flag keeps its default false.
        /// </summary>
        private void LoadFromSettingsPanelsVisibility()
        {
            this._isTabKeyEnable = ApplicationHelper.IsEnabled(PermissionEnum.RightPanel) && ApplicationHelper.IsEnabled(PermissionEnum.VisibleLeftPanel);
            this.SetVisiblePresetsPanel(this._commonSettings.VisibilitySettings.PresetsPanelVisibility, false);
            if (!PluginHelper.Instance.IsPluginMode)
            {
                this.SetVisibleRightPanel(this._commonSettings.VisibilitySettings.RightPanelVisibility, false);
            }
            this.SetVisibleLeftPanel(this._commonSettings.VisibilitySettings.LeftPanelVisibility, false);
            this.SetVisibleImageAttributesPanel(this._commonSettings.VisibilitySettings.ImageAttributesPanelVisibility, false);
        }

        /// <summary>
        /// For a show request it first announces the mode, which OnRightPanelModuleChanged stores;
        /// it then executes the right panel command, whose action Init set to
        /// RightPanelVisibilityChange, only if the state must flip. The filters panel is closed in
        /// every case.
        /// </summary>
        private void ChangeRightPanelVisibility(bool isVisible, NavigationToViewRightPanelEnum navigationMode)
        {
            if (isVisible)
            {
                this._eventAggregator.GetEvent<NavigationToModuleRightPanelEvent>().Publish(navigationMode);
            }

            if (this._visibleRightPanel != isVisible)
            {
                this._panelsVisibilityCommands.RightPanelVisibilityChange.Execute();
            }

            this._eventAggregator.GetEvent<FiltersPanelVisibilityChanged>().Publish(false);
        }

        private void InfoPanelVisibilityChange()
        {
            var show = this.GetIsVisibleRightPanelVisible(NavigationToViewRightPanelEnum.INFOPANEL);
            this.ChangeRightPanelVisibility(show, NavigationToViewRightPanelEnum.INFOPANEL);
        }

        private void LibraryPanelVisibilityChange()
        {
            var show = this.GetIsVisibleRightPanelVisible(NavigationToViewRightPanelEnum.LIBRARY);
            this.ChangeRightPanelVisibility(show, NavigationToViewRightPanelEnum.LIBRARY);
        }

        private void EditPanelVisibilityChange()
        {
            var show = this.GetIsVisibleRightPanelVisible(NavigationToViewRightPanelEnum.EDITPANEL);
            this.ChangeRightPanelVisibility(show, NavigationToViewRightPanelEnum.EDITPANEL);
        }

        /// <summary>
        /// Returns false only when the panel is already open on this mode, so a second press closes
        /// it; e.g. open on INFOPANEL, the info toggle gives false and hides it, while the library
        /// toggle gives true and switches views with the panel kept open.
        /// </summary>
        private bool GetIsVisibleRightPanelVisible(NavigationToViewRightPanelEnum mode)
        {
            return this._rightPanelMode != mode || !this._visibleRightPanel;
        }

        private void SearchDialogVisibilityChange()
        {
            // Toggles by publishing; IsSearchVisible follows only once the event returns through
            // the subscription.
            this._eventAggregator.GetEvent<DAMEvents.SearchDialogVisibilityChanged>().Publish(!this._isSearchDialogVisible);
        }

        private bool IsInGalleryMode()
        {
            // Asks the navigation manager directly, unlike the can-execute checks, which use
            // _currentModule.
            return this._navigationManager.IsCurrentModule(NavigationToViewEnum.VIEW_GALLERY);
        }
        #endregion

    }
}
