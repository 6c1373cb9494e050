using System.Reflection;

namespace Fiber.Service
{
    public static class StringEx
    {
        public static bool IsNullOrEmpty(this string s)
        {
            return string.IsNullOrEmpty(s);
        }

        /// <summary>
        /// Replaces each {Name} in the text by the value of the property Name of the given object.
        /// </summary>
        public static string Inject(this string format, object source)
        {
            foreach (PropertyInfo property in source.GetType().GetProperties())
                format = format.Replace("{" + property.Name + "}", property.GetValue(source, null)?.ToString());
            return format;
        }
    }
}
