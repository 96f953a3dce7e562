/*
 * Forwards each percentage from the base reporter to the ProgressInfo that the importer publishes
 * with ShowProgress, so the shown progress follows the import.
 */
using Common.Infrastructure.DataModels;
using Common.Infrastructure.DataModels.Abstract;

namespace Sydalin.DAM.Core.Models.Import.Progress
{
    public class ImportProgressReporter : ProgressReporter
    {
        private readonly ProgressInfo _progressInfo;

        public ImportProgressReporter(ProgressInfo progressInfo)
        {
            _progressInfo = progressInfo;
        }

        protected override void ReportProgress(double progressPercentage)
        {
            _progressInfo.UpdateProgressPercent(progressPercentage);
        }
    }
}
