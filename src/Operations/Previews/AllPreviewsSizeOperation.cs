/*
 * Returns the DBContext's sum of preview sizes as a long.
 */
namespace Sydalin.DAM.Core.Operations.Previews
{
    internal class AllPreviewsSizeOperation : DBOperation<long>
    {
        public override long Execute(DBContext operationManager)
        {
            return operationManager.GetSumPreviewSize();
        }
    }
}
