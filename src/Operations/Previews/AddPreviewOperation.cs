/*
 * Registers a preview file. Its full path, preview id, image guid, width, type and file size go to
 * the DBContext together with a modification time, and the new preview wrapper is returned.
 */
using System;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Previews
{
    /// <summary>
    /// Records a preview file; its modification date is now, in Unix seconds, the same clock
    /// UpdatePreviewDateOperation uses.
    /// </summary>
    internal class AddPreviewOperation : DBOperation<DBPreviewWrapper>
    {
        internal string FullPath { get; }

        internal string PreviewId { get; }

        internal string ImageGuid { get; }

        internal int Width { get; }

        internal int Type { get; }

        internal long FileSize { get; }

        public AddPreviewOperation(string fullPath, string previewId, string imageGuid, int width, int type, long fileSize)
        {
            FullPath = fullPath;
            PreviewId = previewId;
            ImageGuid = imageGuid;
            Width = width;
            Type = type;
            FileSize = fileSize;
        }

        public override DBPreviewWrapper Execute(DBContext operationManager)
        {
            // The argument order differs from the constructor: FileSize comes before Type here, so
            // keep the two apart when changing either signature. FullPath is wrapped in an OSPath
            // only at call time.
            return operationManager.AddPreview(new OSPath(FullPath), PreviewId, ImageGuid, Width, FileSize, Type,
                DateTimeOffset.UtcNow.ToUnixTimeSeconds());
        }
    }
}
