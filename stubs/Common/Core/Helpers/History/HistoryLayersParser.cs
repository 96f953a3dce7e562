// Stand-in for Common.Core.Helpers.History (outside editor framework): plain stand-in, the parser of serialized history steps (the editor's format).
using Common.Core.DataModels.History;

namespace Common.Core.Helpers.History
{
    public static class HistoryLayersParser
    {
        /// <summary>The step's layers are the editor's; the parsed state holds nothing here.</summary>
        public static ParsedDocumentState Deserialize(string serializedStep)
        {
            return new ParsedDocumentState();
        }
    }
}
