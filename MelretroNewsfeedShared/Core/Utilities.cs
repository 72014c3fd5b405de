using System;
using System.ComponentModel;
using System.IO;
using System.Linq.Expressions;
using System.Runtime.Serialization.Formatters.Binary;

namespace Melretro.Newsfeed.Core
{
    /// <summary>
    /// General helpers of the Newsfeed clients.
    /// </summary>
    public static class Utilities
    {
        /// <summary>
        /// The text of an enum value's [Description], or the value's name when it has none.
        /// </summary>
        public static string GetEnumDescription(object value)
        {
            if (value == null)
                return String.Empty;
            var field = value.GetType().GetField(value.ToString());
            if (field != null)
            {
                var attributes = (DescriptionAttribute[])field.GetCustomAttributes(typeof(DescriptionAttribute), false);
                if (attributes.Length > 0)
                    return attributes[0].Description;
            }
            return value.ToString();
        }

        /// <summary>
        /// A copy of a serializable object graph that shares nothing with the original.
        /// </summary>
        public static T DeepCopy<T>(T value)
        {
            var formatter = new BinaryFormatter();
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, value);
                stream.Position = 0;
                return (T)formatter.Deserialize(stream);
            }
        }

        /// <summary>
        /// The name of the property an expression such as <c>m =&gt; m.Name</c> reads.
        /// </summary>
        public static string GetPropertyName<T, TProperty>(Expression<Func<T, TProperty>> property)
        {
            Expression body = property.Body;
            var unary = body as UnaryExpression;
            if (unary != null)
                body = unary.Operand;
            var member = body as MemberExpression;
            if (member == null)
                throw new ArgumentException("The expression does not name a property.", "property");
            return member.Member.Name;
        }
    }
}
