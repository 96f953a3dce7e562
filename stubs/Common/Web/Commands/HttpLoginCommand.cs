// Stand-in for Common.Web.Commands (outside web services): plain stand-in, the login command the host's local listener would run.
using System;

namespace Common.Web.Commands
{
    public class HttpLoginCommand
    {
        public HttpLoginCommand(Func<string, bool> login)
        {
        }
    }
}
