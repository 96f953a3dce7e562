// Stand-in for Common.ExportDialog.Views (outside export dialog): plain stand-in, an empty WPF window.
namespace Common.ExportDialog.Views
{
    public class ExportDialogView : System.Windows.Window
    {
    }
}
