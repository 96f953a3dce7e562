// Stand-in for Common.Sharing.Models.EmailShareModel (outside sharing module): plain stand-in, sends no e-mail.
using Common.Core.Interfaces;
using Common.Infrastructure.Interfaces;

namespace Common.Sharing.Models
{
    public class EmailShareModel
    {
        private readonly IApplicationInfo _applicationInfo;

        public EmailShareModel(IApplicationInfo applicationInfo)
        {
            _applicationInfo = applicationInfo;
        }

        public void ShareImage(IImageDocument document, IExportInformationProvider informationProvider = null)
        {
        }
    }
}
