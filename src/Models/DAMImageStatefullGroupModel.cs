/*
 * Groups several images so that their edit states can be changed as one undoable step.
 * SetStateAsync first takes a snapshot of each image's state, then applies the states stored in
 * the given memento by image Guid, and returns the snapshot for reversal.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DBCoreWinWrapper;
using Sydalin.DAM.Core.DataModels;
using Sydalin.DAM.Core.EventArgs;
using Sydalin.DAM.Core.Interfaces;
using Common.Core.Interfaces;
using Common.Core.Models.State;

namespace Sydalin.DAM.Core.Models
{
    /// <summary>
    /// Images are added through AddImage before SetStateAsync is called.
    /// </summary>
    public class DAMImageStatefullGroupModel : IStatefullObject<DBImagesStatesDTO>
    {
        private IDBManager _dbManager;
        private CancellationToken _cancellationToken;
        private IList<IDAMImageModel> _damImages;

        public DAMImageStatefullGroupModel(IDBManager dbManager, CancellationToken cancellationToken)
        {
            _dbManager = dbManager;
            _cancellationToken = cancellationToken;
            _damImages = new List<IDAMImageModel>();
        }

        public IEnumerable<IDAMImageModel> Images => _damImages;

        public void AddImage(IDAMImageModel image)
        {
            _damImages.Add(image);
        }

        public async Task<IMemento<DBImagesStatesDTO>> SetStateAsync(IMemento<DBImagesStatesDTO> state)
        {
            var oldDBImagesStates = new DBImagesStatesDTO(_cancellationToken);

            foreach (var image in _damImages)
            {
                // When no state has been set, the first stored state is recorded, which may be
                // null.
                var imageState = image.CurrentState ?? (await _dbManager.GetImageStatesAsync(image).ConfigureAwait(false)).FirstOrDefault();

                oldDBImagesStates.AddState(image.Guid, imageState);
            }

            var oldStates = new Memento<DBImagesStatesDTO>(oldDBImagesStates);

            foreach (var image in _damImages)
            {
                // Images without an entry in the incoming data keep their current state.
                var newState = state.GetData().GetSate(image.Guid);

                if (newState is null)
                {
                    continue;
                }

                var imageStateArgs = new ImageStateArgs(newState, false);
                await image.SetCurrentStateAsync(imageStateArgs).ConfigureAwait(false);
                // Runs after the state change so that the document bridge moves to the matching
                // step.
                await image.ImageDocumentBridge.SetCurrentStepAsync(image, _cancellationToken);
            }

            return oldStates;
        }
    }
}
