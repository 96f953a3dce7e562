// Stand-in for Common.Localizer.Translator (outside framework): working replacement, English only, so the current culture is en-US.
using System.Globalization;

namespace Common.Localizer
{
    public class Translator
    {
        private static readonly CultureInfo EnglishCulture = CultureInfo.GetCultureInfo("en-US");

        public static Translator Instance { get; } = new Translator();

        public CultureInfo GetCurrentCulture()
        {
            return EnglishCulture;
        }
    }
}
