/*
 * Adds one image record built from AddNewImageArgs and returns the wrapper that DBContext.AddImage
 * gives back.
 */
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Images
{
    internal class AddImageOperation : DBOperation<IDBImageWrapper>
    {
        internal AddNewImageArgs Args { get; }

        public AddImageOperation(AddNewImageArgs args)
        {
            Args = args;
        }

        public override IDBImageWrapper Execute(DBContext operationManager)
        {
            return operationManager.AddImage(Args);
        }
    }
}
