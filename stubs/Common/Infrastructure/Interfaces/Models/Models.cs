// Stand-in for Common.Infrastructure.Interfaces.Models (outside framework): working replacement, the navigation model contracts.
using System;
using System.Threading.Tasks;
using Common.Infrastructure.Enums;

namespace Common.Infrastructure.Interfaces.Models
{
    /// <summary>
    /// A view the host shows in a panel.
    /// </summary>
    public interface IView
    {
    }

    public interface ILayersPanelNavigationModel
    {
        event Action<IView> CurrentViewChanged;
    }

    public interface IRightPanelNavigationModel
    {
        event Action<IView> CurrentViewChanged;

        event Action SetEditsView;

        void SetSettingsView();

        bool IsCurrentMode(NavigationToViewRightPanelEnum mode);

        void SetView(NavigationToViewRightPanelEnum mode);

        void SetDefaultView();

        void ShowEditsView();
    }

    public interface IRightPanelStateReporter
    {
        event Action DefaultViewNavigated;
    }

    /// <summary>
    /// The host's account navigation.
    /// </summary>
    public interface INavigationModel
    {
        Task UpdateActivation(string userDataJson);

        void SetFirstActivatedView();
    }

    /// <summary>The host's account view; it shows nothing here.</summary>
    public class NavigationModel : INavigationModel
    {
        public Task UpdateActivation(string userDataJson)
        {
            return Task.CompletedTask;
        }

        public void SetFirstActivatedView()
        {
        }
    }
}
