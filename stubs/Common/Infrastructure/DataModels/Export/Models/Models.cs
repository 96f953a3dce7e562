// Stand-in for Common.Infrastructure.DataModels.Export.Models (outside framework): working replacement, export settings and export progress.
using Common.ImageProcessing.Primitives;
using Common.Infrastructure.DataModels.Abstract;
using Common.Infrastructure.DataModels.Export.Enums;
using Common.Infrastructure.Models.FlipRotate;

namespace Common.Infrastructure.DataModels.Export.Models
{
    /// <summary>
    /// What one export writes: where, in which format, at which size and orientation.
    /// </summary>
    public class ExportParameters
    {
        public string ExportFilePath { get; set; }

        public FileFormats FileFormat { get; set; }

        public FlipRotateInfo FlipRotateInfo { get; set; }

        /// <summary>
        /// A new parameter set for an image of the given size, taking format, path and orientation
        /// from the saved defaults (which may be null).
        /// </summary>
        public static ExportParameters GetDefaultParameters(ExportParameters defaults, IntSize imageSize)
        {
            return new ExportParameters
            {
                ExportFilePath = defaults?.ExportFilePath,
                FileFormat = defaults?.FileFormat ?? FileFormats.Jpg,
                FlipRotateInfo = defaults?.FlipRotateInfo
            };
        }
    }

    /// <summary>
    /// Forwards export progress to the ProgressInfo the progress UI shows.
    /// </summary>
    public class ExportProgressReporter : ProgressReporter
    {
        private readonly ProgressInfo _progressInfo;

        public ExportProgressReporter(ProgressInfo progressInfo)
        {
            _progressInfo = progressInfo;
        }

        protected override void ReportProgress(double progressPercentage)
        {
            _progressInfo.UpdateProgressPercent(progressPercentage);
        }
    }
}
