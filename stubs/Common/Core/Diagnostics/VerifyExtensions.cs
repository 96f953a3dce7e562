// Stand-in for Common.Core.Diagnostics (outside editor framework): working replacement, argument checks.
using System;

namespace Common.Core.Diagnostics
{
    public static class VerifyExtensions
    {
        /// <summary>Throws ArgumentNullException named <paramref name="name"/> when the value is null.</summary>
        public static T VerifyNotNull<T>(this T value, string name)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name);
            }

            return value;
        }
    }
}
