// Stand-in for Common.Localizer.Helpers (outside framework): working replacement, English text as written (no dictionaries).
namespace Common.Localizer.Helpers
{
    public static class TranslatorExtension
    {
        public static string Translate(this string text)
        {
            return text;
        }
    }
}
