// Stand-in for Common.Web.Interfaces (outside web services): plain stand-in, the web helper interfaces src/ uses.
using System;

namespace Common.Web.Interfaces
{
    public interface ISpecialWebHelper
    {
        bool IsNetworkAvailable();
    }

    public class SpecialWebHelper : ISpecialWebHelper
    {
        public bool IsNetworkAvailable()
        {
            return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
        }
    }

    /// <summary>
    /// The callbacks of the survey web page.
    /// </summary>
    public interface ISurveyWebClient
    {
    }
}
