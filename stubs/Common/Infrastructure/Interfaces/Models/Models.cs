// Stand-in for Common.Infrastructure.Interfaces.Models (outside framework): navigation model contracts; NavigationModel, the host's account view, is a plain stand-in that shows nothing.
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
    }

    public interface IRightPanelNavigationModel
    {
    }

    public interface IRightPanelStateReporter
    {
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
