/*
 * Database operation that hands a sequence of metadata DTOs to the DB context in one call and
 * reports true; the sequence is stored as passed, so the constructor does not evaluate a deferred
 * query.
 */
using System.Collections.Generic;
using DBCoreWinWrapper;

namespace Sydalin.DAM.Core.Operations
{
    internal class SetImagesExivAttributesOperation : DBOperation<bool>
    {
        public IEnumerable<SetImageExivDTO> ImageExifs { get; }

        public SetImagesExivAttributesOperation(IEnumerable<SetImageExivDTO> imageExifs)
        {
            ImageExifs = imageExifs;
        }

        public override bool Execute(DBContext operationManager)
        {
            operationManager.SetImageExivAttributes(ImageExifs);

            return true;
        }
    }
}
