// Stand-in for Sydalin.DAM.Infrastructure.Enums.Import (outside DAM framework): working replacement, import enums as src/ uses them.
namespace Sydalin.DAM.Infrastructure.Enums.Import
{
    public enum ImportImageActionType
    {
        Copy,
        Move
    }

    public enum OrganizeFoldersType
    {
        OneDestinationFolder,
        ExistingStructure,
        YearMonth,
        YearMonthDay
    }
}
