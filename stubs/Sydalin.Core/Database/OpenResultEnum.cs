// Stand-in for Sydalin.Core.Database.OpenResultEnum (outside editor): working replacement, the results DBCoreWinWrapper.DBReactorWrapper.Open gives.
namespace Sydalin.Core.Database
{
    /// <summary>
    /// Ok: same major version. NeedMigrate: catalog from an older major version. ReadOnly: catalog
    /// from a newer major version. MissingPreviewDB: the preview file was not there and was created.
    /// </summary>
    public enum OpenResultEnum
    {
        Ok,
        NeedMigrate,
        MissingPreviewDB,
        ReadOnly
    }
}
