using System;
using System.Collections;
using System.Configuration;
using System.Linq;
using System.Reflection;
using TracerX;

namespace Melretro.CoreServices.Common.Diagnostics
{
    public static class ObjectLogger
    {
        /// <summary>
        /// Selects the properties of a settings class that are application or user scoped settings.
        /// </summary>
        public static readonly Func<PropertyInfo, bool> SelectApplicationAndUserScopedProperties = p =>
            p.IsDefined(typeof(ApplicationScopedSettingAttribute), true) || p.IsDefined(typeof(UserScopedSettingAttribute), true);

        /// <summary>
        /// Logs "Name = value" for each selected public property of obj, descending into property values that are
        /// objects of the caller's own types up to depth levels. The values of the properties named in masked are
        /// logged as "********".
        /// </summary>
        public static void Dump(Logger log, object obj, int depth, Func<PropertyInfo, bool> select, string[] masked)
        {
            Dump(log, obj, depth, select, masked, "");
        }

        static void Dump(Logger log, object obj, int depth, Func<PropertyInfo, bool> select, string[] masked, string prefix)
        {
            if (log == null || obj == null)
                return;
            foreach (var property in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).OrderBy(p => p.Name))
            {
                if (property.GetIndexParameters().Length > 0 || (select != null && !select(property)))
                    continue;
                string name = prefix + property.Name;
                if (masked != null && masked.Contains(property.Name))
                {
                    log.InfoFormat("{0} = ********", name);
                    continue;
                }
                object value;
                try
                {
                    value = property.GetValue(obj, null);
                }
                catch (Exception ex)
                {
                    log.InfoFormat("{0} = <{1}>", name, ex.GetBaseException().Message);
                    continue;
                }
                log.InfoFormat("{0} = {1}", name, value ?? "null");
                if (depth > 1 && value != null && !(value is string) && !(value is IEnumerable) && !value.GetType().IsPrimitive
                    && value.GetType().Assembly == obj.GetType().Assembly)
                    Dump(log, value, depth - 1, null, masked, name + ".");
            }
        }
    }
}
