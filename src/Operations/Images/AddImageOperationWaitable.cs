using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Images
{
    /// <summary>
    /// Same work as AddImageOperation; DBManager queues this one for callers that await the new record.
    /// </summary>
    internal class AddImageOperationWaitable : DBOperation<IDBImageWrapper>
    {
        internal AddNewImageArgs Args { get; }

        public AddImageOperationWaitable(AddNewImageArgs args)
        {
            Args = args;
        }

        public override IDBImageWrapper Execute(DBContext operationManager)
        {
            return operationManager.AddImage(Args);
        }
    }
}
