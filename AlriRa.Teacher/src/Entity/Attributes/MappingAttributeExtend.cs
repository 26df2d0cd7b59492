/*
 * Reads the format, error message and minimum length from a StringFormatMappingAttribute on a
 * property or field, including an inherited one, and returns null when no such attribute is
 * present.
 */
using System;
using System.Reflection;

namespace AlriRa.Teacher.Entity.Attributes
{
    public static class MappingAttributeExtend
    {
        public static Tuple<string, string, int> GetAttributeMappingName<T>(this T type) where T : MemberInfo
        {
            if (type.IsDefined(typeof(StringFormatMappingAttribute), true))
                return type.GetCustomAttribute<StringFormatMappingAttribute>().GetMappingName();

            return null;
        }
    }
}
