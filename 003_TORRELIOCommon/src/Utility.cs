/*
 * Static helpers for several separate tasks. They map enum members to and from their Description
 * attribute text, read a member name from a lambda expression tree, format bytes as two-digit
 * uppercase hex separated by spaces, count how often each distinct value occurs, and delete a file
 * while returning any exception instead of throwing it. The methods share no state and need no
 * call order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.Contracts;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;

namespace TORRELIO.Common
{
    public static class Utility
    {
        public static string GetEnumDescription(Enum value)
        {
            Contract.Requires<ArgumentNullException>(value != null, "value");

            // A combined flags value or an undefined number has no field of that name, so fi is
            // null and the plain ToString text is returned.
            FieldInfo fi = value.GetType().GetField(value.ToString());

            if (fi != null)
            {
                var attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

                if (attributes.Length != 0)
                    return attributes[0].Description;
            }

            return value.ToString();
        }

        public static T GetEnumValueFromDescription<T>(string description)
        {
            Contract.Requires<ArgumentException>(typeof(T).IsEnum, "The specified type is not an enumeration.");

            // A field that has a Description is matched only by that text, never by its name. A
            // field without one is matched by its exact, case-sensitive name. The first match in
            // field order wins, so if two members share a description, the earlier one is
            // returned.
            foreach (FieldInfo fi in typeof(T).GetFields())
            {
                var descriptionAttribute = Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute)) as DescriptionAttribute;

                if (descriptionAttribute != null)
                {
                    if (descriptionAttribute.Description == description)
                        return (T)fi.GetValue(null);
                }
                else if (fi.Name == description)
                    return (T)fi.GetValue(null);
            }

            throw new ArgumentException(string.Format("Found no value matching '{0}'.", description), "description");
        }

        /// <summary>
        /// Uses the same matching as GetEnumValueFromDescription, but reports no match by returning
        /// false with default(T) instead of throwing.
        /// </summary>
        public static bool TryGetEnumValueFromDescription<T>(string description, out T value)
        {
            Contract.Requires<ArgumentException>(typeof(T).IsEnum, "The specified type is not an enumeration.");

            foreach (FieldInfo fi in typeof(T).GetFields())
            {
                var descriptionAttribute = Attribute.GetCustomAttribute(fi, typeof(DescriptionAttribute)) as DescriptionAttribute;

                if (descriptionAttribute != null)
                {
                    if (descriptionAttribute.Description == description)
                    {
                        value = (T)fi.GetValue(null);
                        return true;
                    }
                }
                else if (fi.Name == description)
                {
                    value = (T)fi.GetValue(null);
                    return true;
                }
            }

            value = default(T);
            return false;
        }

        public static string GetPropertyName<TPropertySource>(Expression<Func<TPropertySource, object>> expression)
        {
            Contract.Requires<ArgumentNullException>(expression != null, "expression");

            var body = expression.Body;

            // if property is not nullable, the body will be a UnaryExpression
            MemberExpression operand = (body is UnaryExpression) ? ((UnaryExpression)expression.Body).Operand as MemberExpression
                : expression.Body as MemberExpression;

            // For example, n => n.Length is compiled as Convert(n.Length) because the int is boxed
            // to object, so the operand is unwrapped. A body such as a method call leaves operand
            // null.
            if (operand == null)
                throw new ArgumentException("You must pass a lambda of the form: 'n => n.PropertyName'.");

            return operand.Member.Name;
        }

        public static string GetPropertyName<T>(Expression<Func<T>> expression)
        {
            Contract.Requires<ArgumentNullException>(expression != null, "expression");

            // No conversion is unwrapped here, because T is inferred as the member's own type, so
            // the body is the member access itself.
            var body = expression.Body as MemberExpression;

            if (body == null)
                throw new ArgumentException("You must pass a lambda of the form: '() => Class.Property' or '() => object.Property'.");

            return body.Member.Name;
        }

        public static string HexDump(IEnumerable<byte> bytesToDump)
        {
            Contract.Requires<ArgumentNullException>(bytesToDump != null, "bytesToDump");

            // Collections take the StringBuilder path with three characters reserved per byte. For
            // example, {0x0A, 0xFF} builds "0A FF " and then drops the trailing space.
            var c = bytesToDump as ICollection<byte>;
            if (c == null)
                return string.Join(" ", bytesToDump.Select(item => item.ToString("X2")));

            var sb = new StringBuilder(c.Count * 3);
            foreach (var b in c)
                sb.AppendFormat("{0:X2} ", b);

            // Empty input leaves the length at zero, so nothing is trimmed and "" is returned.
            if (sb.Length > 0)
                sb.Length--;

            return sb.ToString();
        }

        public static IEnumerable<Tuple<T, int>> CountDistinct<T>(IEnumerable<T> values)
        {
            // Grouping uses T's default equality, and groups come out in order of first
            // appearance, so {a, b, a} yields (a, 2), (b, 1). The query runs only when the result
            // is enumerated.
            return values
                .GroupBy(item => item)
                .Select(item => Tuple.Create(item.Key, item.Count()));
        }

        /// <summary>
        /// Tries to delete a file; in the case of an exception, returns it.
        /// </summary>
        public static Exception TryDeleteFile(string path)
        {
            try
            {
                File.Delete(path);
                return null;
            }
            catch (Exception ex)
            {
                // A null return means the delete succeeded, so callers must check the result
                // instead of relying on a throw.
                return ex;
            }
        }
    }
}
