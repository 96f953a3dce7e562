// Stand-in for Common.Core.DataModels.History (outside editor framework): plain stand-in, history step data the library stores in the catalogue.
using System.Collections.Generic;
using Common.Core.Interfaces;
using MiplWrapper;

namespace Common.Core.DataModels.History
{
    /// <summary>One step of an editor document's history.</summary>
    public class HistoryStepInfo
    {
        public string Guid { get; set; }

        public string StepName { get; set; }

        /// <summary>The serialized step.</summary>
        public string StepInfo { get; set; }

        public string Hash { get; set; }

        public bool IsOriginal { get; set; }

        public string SerializedCropNode { get; set; }

        public ImageOrientationEnum ImageOrientation { get; set; }

        public HistoryStepResources Resources { get; set; } = new HistoryStepResources();
    }

    /// <summary>The cached files a history step uses.</summary>
    public class HistoryStepResources
    {
        public List<string> CachedFilesNames { get; set; } = new List<string>();

        public string OriginalFileName { get; set; }
    }

    /// <summary>A document state parsed from a serialized step.</summary>
    public class ParsedDocumentState
    {
    }

    /// <summary>What unpacking an editor document file gave.</summary>
    public class UnpackedDocument
    {
        public bool IsSuccess { get; set; }

        public string ImagePath { get; set; }

        public List<HistoryStepInfo> HistorySteps { get; set; } = new List<HistoryStepInfo>();

        public int ActiveHistoryStepIndex { get; set; }

        public ICacheManager CacheManager { get; set; }
    }
}
