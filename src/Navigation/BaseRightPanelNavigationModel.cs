/*
 * Tracks which view the right panel shows and switches it in response to
 * NavigationToModuleRightPanelEvent. The public setters only publish that event. The handler
 * subscribed in the constructor runs on the UI thread and may first open the selected file. It
 * then asks the derived class for the view and raises CurrentViewChanged and DefaultViewNavigated.
 * _currentView and _currentPanel change only in that handler.
 */
using System;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Models;
using Common.Infrastructure.Logics;
using Common.Infrastructure.Mediators;
using Sydalin.DAM.Core.Settings;
using Prism.Events;

namespace Sydalin.DAM.Core.Navigation
{
    public abstract class BaseRightPanelNavigationModel : IRightPanelNavigationModel, IRightPanelStateReporter
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly ICommonCommandMediatorContainer _mediatorContainer;
        private IView _currentView;
        private NavigationToViewRightPanelEnum _currentPanel;
        public event Action DefaultViewNavigated;

        protected BaseRightPanelNavigationModel()
        {
            _eventAggregator = EventContainer.EventInstance.EventAggregator;
            _mediatorContainer = CommandMediatorContainer.Instance.GetMediator<ICommonCommandMediatorContainer>();

            Init();
        }

        public event Action<IView> CurrentViewChanged;
        public void SetSettingsView()
        {
            var selectedView = SettingsProvider.DAMSettings.SelectedRightPanelView;
            // Example: a saved PhotoPanel while the catalog module is open, or any saved panel
            // when no document is selected, becomes ImportPanel.
            if ((IsInGallery() && selectedView == NavigationToViewRightPanelEnum.PhotoPanel) || IsNoImageSelected())
            {
                selectedView = NavigationToViewRightPanelEnum.ImportPanel;
            }
            SetView(selectedView);
        }

        public bool IsCurrentMode(NavigationToViewRightPanelEnum mode)
        {
            return _currentPanel == mode;
        }

        public void SetView(NavigationToViewRightPanelEnum mode)
        {
            // Only publishes; the switch and the _currentPanel update happen in the subscribed
            // handler.
            _eventAggregator.GetEvent<NavigationToModuleRightPanelEvent>().Publish(mode);
        }

        public void SetDefaultView()
        {
            SetView(NavigationToViewRightPanelEnum.ImportPanel);
        }

        public event Action SetEditsView;
        public void ShowEditsView()
        {
            SetEditsView?.Invoke();
        }

        protected abstract IView GetView(NavigationToViewRightPanelEnum rightPanelMode);

        private void Init()
        {
            _eventAggregator.GetEvent<NavigationToModuleRightPanelEvent>()
                .Subscribe(OnNavigationToModuleRightPanelChanged, ThreadOption.UIThread);
        }

        private void SetCurrentView(NavigationToViewRightPanelEnum rightPanelMode)
        {
            var newView = GetView(rightPanelMode);
            // Compared by instance; a mode that maps to the current view changes nothing, except
            // that ImportPanel still re-raises DefaultViewNavigated.
            if (_currentView != newView)
            {
                if (rightPanelMode != NavigationToViewRightPanelEnum.PhotoPanel)
                {
                    NavigationManager.Instance.ExitBrushModeAsync();
                }

                if (rightPanelMode == NavigationToViewRightPanelEnum.ImportPanel)
                {
                    RaiseNavigateToDefaultView();
                }

                _currentView = newView;
                _currentPanel = rightPanelMode;

                CurrentViewChanged?.Invoke(newView);
            }
            else if (rightPanelMode == NavigationToViewRightPanelEnum.ImportPanel)
            {
                RaiseNavigateToDefaultView();
            }
        }

        private void OnNavigationToModuleRightPanelChanged(NavigationToViewRightPanelEnum rightPanelMode)
        {
            // Going to PhotoPanel or RelightPanel from the catalog or from the import panel first
            // runs the Open files command, before the view changes.
            if (IsInGallery() || _currentPanel == NavigationToViewRightPanelEnum.ImportPanel)
            {
                if (rightPanelMode == NavigationToViewRightPanelEnum.PhotoPanel ||
                    rightPanelMode == NavigationToViewRightPanelEnum.RelightPanel)
                {
                    _mediatorContainer.FilesCommands.Open.Execute();
                }
            }

            SetCurrentView(rightPanelMode);
        }

        private void RaiseNavigateToDefaultView()
        {
            DefaultViewNavigated?.Invoke();
        }

        private static bool IsInGallery()
        {
            return NavigationManager.Instance.IsCurrentModule(NavigationToViewEnum.Catalog);
        }

        private static bool IsNoImageSelected()
        {
            // A null or empty saved document guid counts as nothing selected.
            return string.IsNullOrEmpty(SettingsProvider.DAMSettings.SelectedDocumentGuid);
        }
    }
}
