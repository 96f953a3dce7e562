// Stand-in for Common.Sharing.Models.EmailShareModel (outside sharing module): plain stand-in, sends no e-mail.
using Common.Core.Interfaces;
using Common.Infrastructure.Interfaces;

namespace Common.Sharing.Models
{
    public class EmailShareModel
    {
        public EmailShareModel(IApplicationInfo applicationInfo)
        {
        }

        public void ShareImage(IImageDocument document, IExportInformationProvider informationProvider = null)
        {
        }
    }
}
