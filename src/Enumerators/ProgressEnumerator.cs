using System.Collections.Generic;
using System.Threading;
using Common.Infrastructure.DataModels.Abstract;

namespace Sydalin.DAM.Core.Enumerators
{
    public static class ProgressEnumerator
    {
        /// <summary>
        /// Lazily passes the items through, ticking the reporter once per item and throwing
        /// OperationCanceledException when the token is cancelled before the next item.
        /// </summary>
        public static IEnumerable<T> WithProgressReporting<T>(this IEnumerable<T> source, ProgressReporter progressReporter, CancellationToken token)
        {
            foreach (var item in source)
            {
                token.ThrowIfCancellationRequested();
                progressReporter?.ReportProgress();
                yield return item;
            }
        }
    }
}
