using Common.Core.Operations;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.Interfaces;

namespace Sydalin.DAM.Core.Operations.Revertible
{
    /// <summary>
    /// Undo/redo step of a batch paste, sync or reset over many images (a
    /// DAMImageStatefullGroupModel). The base class swaps the states of all images at once; the
    /// group model sets each image's current state and moves its document to the matching step
    /// itself.
    /// </summary>
    public class ChangeDAMImageStateGroupOperation<TState, TPreviewManager> : RevertibleOperation<TState, IImageModelToDocumentBridge>
        where TState : DBImagesStatesDTO
        where TPreviewManager : IPreviewManager
    {
    }
}
