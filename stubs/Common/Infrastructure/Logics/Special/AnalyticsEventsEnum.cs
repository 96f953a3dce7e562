// Stand-in for Common.Infrastructure.Logics.Special (outside framework): working replacement, the analytics event names src/ uses.
namespace Common.Infrastructure.Logics.Special
{
    public enum AnalyticsEventsEnum
    {
        DevicesImages,
        ExportToJpg,
        HistoryOpenning,
        ImageLoadedEditor,
        ImageLoadedFolders,
        OpenImportFolder,
        Paste,
        ResetImage,
        Search_ByFileName,
        Search_ByFolderNode,
        Search_ByMonth,
        Share_Email,
        StartCommandLine,
        Sync
    }
}
