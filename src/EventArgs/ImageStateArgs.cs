using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.EventArgs
{
    /// <summary>
    /// A state to add to an image or make current, and what to do along with it.
    /// </summary>
    public class ImageStateArgs
    {
        public IDBImageStateWrapper State { get; }

        public bool SaveToDB { get; }

        public bool AddToOperations { get; }

        public bool IsInitialStateSet { get; }

        /// <summary>
        /// The saveToDB flag also decides whether an undo step is added, so a state set by undo
        /// or redo (saveToDB false) adds none.
        /// </summary>
        public ImageStateArgs(IDBImageStateWrapper state, bool saveToDB)
            : this(state, saveToDB, saveToDB, false)
        {
        }

        public ImageStateArgs(IDBImageStateWrapper state, bool saveToDB, bool addToOperations, bool isInitialStateSet)
        {
            State = state;
            SaveToDB = saveToDB;
            AddToOperations = addToOperations;
            IsInitialStateSet = isInitialStateSet;
        }
    }
}
