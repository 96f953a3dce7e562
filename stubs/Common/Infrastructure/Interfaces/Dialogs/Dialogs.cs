// Stand-in for Common.Infrastructure.Interfaces.Dialogs (outside host program): plain stand-in, the host's dialogs, which show nothing here.
using System.Threading.Tasks;
using Common.Infrastructure.ApplicationEnvironment;
using Common.Infrastructure.Logics.Loggers;
using Common.Infrastructure.Models;

namespace Common.Infrastructure.Interfaces.Dialogs
{
    public interface IMessageBox
    {
        void Show(string message);
    }

    public interface IDialogCreator
    {
        IMessageBox MessageBox { get; }

        void ConnectionLostDialog();

        /// <summary>
        /// Returns whether the device is connected when the dialog closes.
        /// </summary>
        bool ShowConnectToDeviceDialog(IDeviceModel deviceModel, IDispatcher dispatcher, IDialogCreator dialogCreator, bool inShare);
    }

    public interface ICatalogDialog
    {
        /// <summary>
        /// Lets the user pick or create a catalog when the saved one is missing.
        /// </summary>
        Task ShowCatalogNotFoundDialogAsync(string catalogPath);
    }

    /// <summary>
    /// No window is shown: messages go to the log, the device dialog only reports the connection state.
    /// </summary>
    public class DialogCreator : IDialogCreator
    {
        public IMessageBox MessageBox { get; } = new LogMessageBox();

        public void ConnectionLostDialog()
        {
            Log.Info("Device connection lost");
        }

        public bool ShowConnectToDeviceDialog(IDeviceModel deviceModel, IDispatcher dispatcher, IDialogCreator dialogCreator, bool inShare)
        {
            return deviceModel.IsDeviceConnected;
        }

        private sealed class LogMessageBox : IMessageBox
        {
            public void Show(string message)
            {
                Log.Info(message);
            }
        }
    }

    /// <summary>
    /// Shows no dialog, so the saved catalog path stays as it is.
    /// </summary>
    public class CatalogDialog : ICatalogDialog
    {
        public Task ShowCatalogNotFoundDialogAsync(string catalogPath)
        {
            Log.Info("Catalog not found: " + catalogPath);
            return Task.CompletedTask;
        }
    }
}
