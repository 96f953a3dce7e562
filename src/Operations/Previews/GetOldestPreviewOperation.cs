/*
 * Passes CountPreview to the DBContext's oldest-preview query and returns its list. Age there
 * rests on the dates that AddPreviewOperation and UpdatePreviewDateOperation stamp.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations.Previews
{
    internal class GetOldestPreviewOperation : DBOperation<List<DBPreviewWrapper>>
    {
        internal int CountPreview { get; }

        public GetOldestPreviewOperation(int countPreview)
        {
            CountPreview = countPreview;
        }

        public override List<DBPreviewWrapper> Execute(DBContext operationManager)
        {
            return operationManager.GetOldestPreview(CountPreview);
        }
    }
}
