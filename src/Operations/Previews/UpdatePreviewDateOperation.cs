using System;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Previews
{
    /// <summary>
    /// Stamps the preview with the current time in Unix seconds, so the oldest-preview lookup sees
    /// it as recent.
    /// </summary>
    internal class UpdatePreviewDateOperation : DBOperation<DBPreviewWrapper>
    {
        internal string PreviewId { get; }

        public UpdatePreviewDateOperation(string previewId)
        {
            PreviewId = previewId;
        }

        public override DBPreviewWrapper Execute(DBContext operationManager)
        {
            return operationManager.UpdatePreviewDate(PreviewId, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        }
    }
}
