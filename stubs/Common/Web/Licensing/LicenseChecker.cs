// Stand-in for Common.Web.Licensing.LicenseChecker (outside licence server client): plain stand-in, the licence server always refuses: never activates, never logs in.
using System.Threading.Tasks;

namespace Common.Web.Licensing
{
    public class LicenseChecker
    {
        public static LicenseChecker Instance { get; } = new LicenseChecker();

        public bool IsActivated => false;

        public bool PasswordResetNeeded => false;

        public bool TryLogin(string jsonData)
        {
            return false;
        }

        public Task<bool> TryLogOutAsync()
        {
            return Task.FromResult(false);
        }

        public string GetUserName()
        {
            return string.Empty;
        }

        public void OnFirstTrial()
        {
        }

        public void UnlockNavigation()
        {
        }
    }
}
