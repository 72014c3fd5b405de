using System;
using Newtonsoft.Json;

namespace Melretro.CoreServices.Common.Extensions
{
    public static class Extensions
    {
        /// <summary>
        /// "true", "yes", "on" and non-zero numbers are true (any case); anything else, null included, is false.
        /// </summary>
        public static bool ToBool(this string value)
        {
            if (string.IsNullOrEmpty(value))
                return false;
            value = value.Trim();
            bool result;
            if (bool.TryParse(value, out result))
                return result;
            long number;
            if (long.TryParse(value, out number))
                return number != 0;
            return value.Equals("yes", StringComparison.OrdinalIgnoreCase) || value.Equals("on", StringComparison.OrdinalIgnoreCase);
        }

        public static string ToJSON(this object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }
}
