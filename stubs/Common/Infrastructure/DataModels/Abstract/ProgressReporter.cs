// Stand-in for Common.Infrastructure.DataModels.Abstract (outside framework): working replacement, counts done items and reports percentages.
namespace Common.Infrastructure.DataModels.Abstract
{
    /// <summary>
    /// Counts finished items against a total and hands the percentage to ReportProgress(double).
    /// </summary>
    public abstract class ProgressReporter
    {
        private readonly object _sync = new object();
        private int _totalCount;
        private int _doneCount;

        public void SetTotalCount(int totalCount)
        {
            lock (_sync)
            {
                _totalCount = totalCount;
                _doneCount = 0;
            }
        }

        /// <summary>
        /// Marks one more item done.
        /// </summary>
        public void ReportProgress()
        {
            double percentage;
            lock (_sync)
            {
                _doneCount++;
                percentage = _totalCount > 0 ? System.Math.Min(100.0, _doneCount * 100.0 / _totalCount) : 100.0;
            }

            ReportProgress(percentage);
        }

        protected abstract void ReportProgress(double progressPercentage);
    }
}
