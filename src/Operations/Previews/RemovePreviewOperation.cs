/*
 * Removes one preview record given its wrapper, such as one from the add or oldest-preview
 * operations, and reports a constant true.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Previews
{
    internal class RemovePreviewOperation : DBOperation<bool>
    {
        internal DBPreviewWrapper Preview { get; }

        public RemovePreviewOperation(DBPreviewWrapper preview)
        {
            Preview = preview;
        }

        public override bool Execute(DBContext operationManager)
        {
            operationManager.RemovePreview(Preview);
            return true;
        }
    }
}
