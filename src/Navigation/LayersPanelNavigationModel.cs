/*
 * Switches the layers panel view whenever NavigationToModuleRightPanelEvent is published, asking
 * the derived class for the view that matches the mode.
 */
using System;
using Common.Infrastructure.Enums;
using Common.Infrastructure.Events.Navigation;
using Common.Infrastructure.Interfaces;
using Common.Infrastructure.Interfaces.Models;
using Prism.Events;

namespace Sydalin.DAM.Core.Navigation
{
    public abstract class LayersPanelNavigationModel : ILayersPanelNavigationModel
    {
        private readonly IEventAggregator _eventAggregator;
        private IView _currentView;

        public event Action<IView> CurrentViewChanged;

        public LayersPanelNavigationModel(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
            Init();
        }

        /// <summary>
        /// The constructor calls Init, so this class subscribes to the
        /// navigation event.
        /// </summary>
        protected abstract IView GetView(NavigationToViewRightPanelEnum rightPanelMode);

        private void Init()
        {
            _eventAggregator.GetEvent<NavigationToModuleRightPanelEvent>()
                .Subscribe(OnNavigationToModuleChanged, ThreadOption.UIThread);
        }

        private void OnNavigationToModuleChanged(NavigationToViewRightPanelEnum view)
        {
            SetCurrentView(view);
        }

        private void SetCurrentView(NavigationToViewRightPanelEnum mode)
        {
            var view = GetView(mode);
            // There is no change check: every event replaces the view and raises
            // CurrentViewChanged, even when GetView returns the same instance.
            _currentView = view;

            CurrentViewChanged?.Invoke(_currentView);
        }
    }
}
