// Stand-in for Sydalin.Core.Documents (outside editor): plain stand-in, the editor's document info, serialisation hook and load result.
using System;
using Common.Core.Interfaces;
using Common.Infrastructure.Enums;

namespace Sydalin.Core.Documents
{
    public class SydalinDocumentInfo : IDocumentInfo
    {
    }

    public class SydalinDocumentInfoFactory
    {
    }

    /// <summary>
    /// Writes nothing: saving editor documents is the editor's.
    /// </summary>
    public class SydalinSerializeSpecific : ISerializeSpecific
    {
        public SydalinSerializeSpecific(SydalinImageDocument document)
        {
        }
    }

    public class SydalinLoadDocumentResult : ILoadDocumentResult<ISydalinImageDocument>
    {
        public SydalinLoadDocumentResult(bool isSuccess, DocumentErrorsEnum error, string message, ISydalinImageDocument document)
        {
        }

        public Exception Exception { get; set; }
    }
}
