// Stand-in for Common.WebBrowser.Helpers (outside embedded browser): plain stand-in, src/ only passes the helper on.
namespace Common.WebBrowser.Helpers
{
    public interface ICefHelper
    {
    }

    public class CefHelper : ICefHelper
    {
    }
}
