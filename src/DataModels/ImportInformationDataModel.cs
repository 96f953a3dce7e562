/*
 * Tracks an import counter and the import time, which is kept as a DateTimeOffset and also exposed
 * in Unix seconds.
 */
using System;

namespace Sydalin.DAM.Core.DataModels
{
    public class ImportInformationDataModel
    {
        public DateTimeOffset ImportDateTime { get; private set; }

        public long UnixImportDate => ImportDateTime.ToUnixTimeSeconds();

        public int ImportIndex { get; private set; }

        /// <summary>
        /// True only when the index is 0 and the time is the Unix epoch, as with new
        /// ImportInformationDataModel(0, 0).
        /// </summary>
        public bool IsDefault => ImportIndex == 0 && UnixImportDate == 0;

        public ImportInformationDataModel(int importIndex, long importUnixTime)
        {
            // FromUnixTimeSeconds yields a UTC offset and throws ArgumentOutOfRangeException for
            // seconds outside its supported range.
            ImportDateTime = DateTimeOffset.FromUnixTimeSeconds(importUnixTime);
            ImportIndex = importIndex;
        }

        public void IncrementImport()
        {
            // Changes only the counter; the date must be set separately through SetImportDateTime.
            ImportIndex++;
        }

        public void SetImportDateTime(DateTimeOffset newImportDT)
        {
            ImportDateTime = newImportDT;
        }
    }
}
