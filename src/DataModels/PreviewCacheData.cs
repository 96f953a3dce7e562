/*
 * Pairs a preview image document with a file name. The internal constructor means only this
 * assembly can create instances.
 */
using Common.Core.Models.Document;
using Sydalin.DAM.Core.Models.Preview;

namespace Sydalin.DAM.Core.DataModels
{
    internal class PreviewCacheData
    {
        public string FileName { get; }

        public PreviewImageDocument Document { get; }

        public PreviewProcessor Processor { get; }

        internal PreviewCacheData(string fileName, PreviewImageDocument document)
        {
            FileName = fileName;
            Document = document;
        }
    }
}
