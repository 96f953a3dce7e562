// Stand-in for Common.Web.Dispatchers (outside web services): plain stand-in, no listener is opened, so no command arrives; waiting ends with false when listening stops.
using System.Collections.Generic;
using System.Threading.Tasks;
using Common.Web.Commands;

namespace Common.Web.Dispatchers
{
    public class HttpCommandDispatcher
    {
        private readonly TaskCompletionSource<bool> _commandReceived = new TaskCompletionSource<bool>();

        public void AddCommand(HttpLoginCommand command)
        {
        }

        public Task<bool> WaitForCommand()
        {
            return _commandReceived.Task;
        }

        public void StopListening()
        {
            _commandReceived.TrySetResult(false);
        }
    }
}
