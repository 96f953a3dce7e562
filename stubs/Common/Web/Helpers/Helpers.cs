// Stand-in for Common.Web.Helpers (outside web services): plain stand-in, analytics and account requests send nothing.
using System.Threading.Tasks;
using Common.Infrastructure.Logics.Special;

namespace Common.Web.Helpers
{
    public static class Analytics
    {
        public static void Send(AnalyticsEventsEnum analyticsEvent, object value = null)
        {
        }

        public static Task SendAsync(AnalyticsEventsEnum analyticsEvent, object value = null, object label = null)
        {
            return Task.CompletedTask;
        }
    }

    public class EvderiaAPIHelper
    {
        /// <summary>
        /// Null: no account service is asked, so there is no user data.
        /// </summary>
        public string GetUserJson(string token)
        {
            return null;
        }
    }
}
