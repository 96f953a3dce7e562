namespace Sydalin.DAM.Core.Operations
{
    /// <summary>
    /// One catalog call queued by DBManager. Execute runs on the DBManager worker thread (or inline
    /// when already there) against the shared DBContext.
    /// </summary>
    public abstract class DBOperation<T>
    {
        public abstract T Execute(DBContext operationManager);
    }
}
