/*
 * Describes one backup file: its creation date, path, name, validity and size.
 */
using System;

namespace Sydalin.DAM.Core.Models.Backup
{
    public interface IBackupModel
    {
        DateTimeOffset CreationDate { get; }
        string FullPath { get; }
        string FileName { get; }
        bool IsValid { get; }
        long Size { get; }
    }
}
