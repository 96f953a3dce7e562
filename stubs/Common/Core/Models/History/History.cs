// Stand-in for Common.Core.Models.History (outside editor framework): plain stand-in, the editor's document history service and step loader.
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using Common.Core.Interfaces;
using Common.Core.Interfaces.History;
using Common.Core.Managers;
using Common.Core.Models.Image;
using Common.Infrastructure.Enums;

namespace Common.Core.Models.History
{
    /// <summary>
    /// The history of an editor document. This stand-in keeps no steps: undo, redo and step
    /// changes complete at once; derived services add their own work.
    /// </summary>
    public class HistoryService : IHistoryService
    {
        /// <summary>Name of the first (original) step of every history.</summary>
        public static string FirstStepName => "Original";

        public HistoryService(HistoryManager historyManager)
        {
        }

        public virtual string DefaultStep { get; protected set; }

        public virtual Task AddOriginalStepAsync()
        {
            return Task.CompletedTask;
        }

        public virtual Task UndoAsync(ISydalinImageDocument document, IDeserializeSpecific<ISydalinImageDocument> deserializeSpecific, CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        public virtual Task RedoAsync(ISydalinImageDocument document, IDeserializeSpecific<ISydalinImageDocument> deserializeSpecific, CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }

        public virtual Task ToStepAsync(ISydalinImageDocument document, IDeserializeSpecific<ISydalinImageDocument> deserializeSpecific, string stepId, CancellationToken cancellationToken)
        {
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// Applies a history step file to a document. Applying steps is the editor engine's work,
    /// which is not here: SetStep reports an open error and Result stays null.
    /// </summary>
    public class SetHistoryStepModel
    {
        public SetHistoryStepModel(ICommonLayersManager layersManager, IHistoryStateLoader historyStateLoader)
        {
        }

        public SetHistoryStepResult Result { get; private set; }

        public DocumentErrorsEnum SetStep(IImageDocument document, PreviewDeserializeSpecific deserializeSpecific, string stepFilePath,
            CancellationToken cancellationToken, bool isPreview)
        {
            return DocumentErrorsEnum.OpenDocumentError;
        }

        public DocumentErrorsEnum SetStep(IImageDocument document, ExportDeserializeSpecific deserializeSpecific, string stepFilePath,
            CancellationToken cancellationToken, bool isPreview)
        {
            return DocumentErrorsEnum.OpenDocumentError;
        }
    }

    public class SetHistoryStepResult
    {
        public ICropAdjustment CropAdjustment { get; set; }

        public ILayer CurrentLayer { get; set; }

        public Size PreferredCanvasSize { get; set; }
    }
}
