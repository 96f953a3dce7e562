// Stand-in for Common.Infrastructure.Common.PrintHelper (outside host program): plain stand-in, there is no printer here.
using System.Windows.Media;
using Common.Infrastructure.Logics.Loggers;

namespace Common.Infrastructure.Common
{
    public static class PrintHelper
    {
        /// <summary>
        /// The host's print dialog is not here: the request is only logged.
        /// </summary>
        public static void Print(ImageSource image)
        {
            Log.Info("Print requested; no printer is available");
        }
    }
}
