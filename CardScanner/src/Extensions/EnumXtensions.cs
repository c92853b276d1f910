/*
 * Converts enums to and from text: one method gives the numeric form, the other maps a description
 * or field name back to a member.
 */
using System.ComponentModel;
using System.Reflection;

namespace CardScanner.Extensions
{
    public static class EnumXtensions
    {
        public static string EnumToString(this Enum enVal)
        {
            // The "D" format writes the underlying integer, so a member with value 3 becomes "3".
            return enVal.ToString("D");
        }
        public static T GetValueFromDescription<T>(string description) where T : Enum
        {
            foreach (FieldInfo field in typeof(T).GetFields())
            {
                // A field with a DescriptionAttribute matches only by its description, never by
                // its name. A field without one matches by name. No match falls through to
                // default.
                if (Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
                {
                    if (attribute.Description == description)
                        return (T)field.GetValue(null);
                }
                else
                {
                    if (field.Name == description)
                        return (T)field.GetValue(null);
                }
            }

            return default;
        }
    }
}
