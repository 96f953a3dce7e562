// Stand-in for the edit state, resource and preview entities of DBCoreWinWrapper (outside native database wrapper): working replacement, records of DBReactorWrapper's state and preview tables.
using System.Collections.Generic;

namespace DBCoreWinWrapper
{
    /// <summary>
    /// One edit (history) state. Images refer to states by id; a state no image refers to is
    /// dangling.
    /// </summary>
    public interface IDBImageStateWrapper
    {
        long Id { get; }

        string Guid { get; set; }

        string Name { get; set; }

        string Data { get; set; }

        string Hash { get; set; }

        string CropInfo { get; set; }

        bool IsOriginal { get; set; }

        long ImageOrientation { get; set; }
    }

    /// <summary>
    /// Copies of one stored state (same Id) are equal, so lists of states read at different times
    /// can be searched with each other's items.
    /// </summary>
    public class DBImageStateWrapper : IDBImageStateWrapper
    {
        public long Id { get; set; }

        public string Guid { get; set; }

        public string Name { get; set; }

        public string Data { get; set; }

        public string Hash { get; set; }

        public string CropInfo { get; set; }

        public bool IsOriginal { get; set; }

        public long ImageOrientation { get; set; }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj) || (obj is DBImageStateWrapper other && Id != 0 && Id == other.Id);
        }

        public override int GetHashCode()
        {
            return Id.GetHashCode();
        }
    }

    /// <summary>
    /// A state to create together with the resource files it uses.
    /// </summary>
    public interface IDBImageStateData
    {
        string Guid { get; set; }

        string Name { get; set; }

        string Data { get; set; }

        string Hash { get; set; }

        bool IsOriginal { get; set; }

        string CropInfo { get; set; }

        long ImageOrientation { get; set; }

        List<OSPath> ResourcesNames { get; set; }
    }

    public class DBImageStateData : IDBImageStateData
    {
        public string Guid { get; set; }

        public string Name { get; set; }

        public string Data { get; set; }

        public string Hash { get; set; }

        public bool IsOriginal { get; set; }

        public string CropInfo { get; set; }

        public long ImageOrientation { get; set; }

        public List<OSPath> ResourcesNames { get; set; }
    }

    /// <summary>
    /// The states of one image and which of them is current (-1: none).
    /// </summary>
    public class SetImageStatesDTO
    {
        public IDBImageWrapper Image { get; }

        public List<IDBImageStateWrapper> States { get; }

        public int CurrentStateIndex { get; }

        public SetImageStatesDTO(IDBImageWrapper image, List<IDBImageStateWrapper> states, int currentStateIndex)
        {
            Image = image;
            States = states;
            CurrentStateIndex = currentStateIndex;
        }
    }

    /// <summary>
    /// A file an edit state uses; Path is the full file path.
    /// </summary>
    public class DBResourceWrapper
    {
        public long Id { get; set; }

        public string Path { get; set; }
    }

    /// <summary>
    /// A preview file on disk; ModificationDate (Unix seconds) is when it was last used.
    /// </summary>
    public class DBPreviewWrapper
    {
        public long Id { get; set; }

        public string Path { get; set; }

        public string PreviewId { get; set; }

        public long FileSize { get; set; }

        public long ModificationDate { get; set; }
    }
}
