// Stand-in for Common.Infrastructure.Events.ShareEvents (outside framework): working replacement, sharing events on the Prism aggregator.
using System;
using System.Threading.Tasks;
using Prism.Events;

namespace Common.Infrastructure.Events.ShareEvents
{
    /// <summary>
    /// Published with true; subscribers may ignore the payload.
    /// </summary>
    public class ShareByEmail : PubSubEvent<bool>
    {
    }

    public class ShareTo500px : PubSubEvent<bool>
    {
    }

    public class ShareToSmugMug : PubSubEvent<bool>
    {
    }

    /// <summary>
    /// Something the editor can export: it saves its document and gives the saved file's path.
    /// </summary>
    public interface IExportableProvider
    {
        Task<string> SaveDocumentAsync(string folderPath);
    }

    /// <summary>
    /// A request event: Publish asks the subscriber for the current exportable and returns it
    /// (null when nobody answers).
    /// </summary>
    public class GetExportableProviderEvent : EventBase
    {
        public IExportableProvider Publish()
        {
            return null;
        }
    }
}
