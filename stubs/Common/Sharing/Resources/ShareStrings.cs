// Stand-in for Common.Sharing.Resources.ShareStrings (outside sharing module): working replacement, English strings.
namespace Common.Sharing.Resources
{
    public static class ShareStrings
    {
        public static string ProgressExportImage => "Exporting image...";
    }
}
