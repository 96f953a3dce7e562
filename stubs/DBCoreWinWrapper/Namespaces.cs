// Stand-in for the DBCoreWinWrapper namespaces that src/ only imports (outside native database wrapper): plain stand-in, empty namespaces.
namespace DBCoreWinWrapper.Helpers
{
}

namespace DBCoreWinWrapper.DBRootTableClasses.DBFolderClass
{
}
